// The scene table's entries for the categories, lesson-stickers and maths sticker scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using QuanoLio;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

public static partial class SceneTable
{
    static partial void RegisterMisc()
    {
        Player.RegisterScene(DEFINESchool.SCENE_LESSON_STICKERS, () =>
        {
            Dispatchers();
            Player.Spawn<FullScreen>();
            var panel = Player.Spawn<LessonStickersPanelController>();
            // The next button is held hidden and carries a Button component, so it exists for the
            // panel before anything shows it.
            panel.Hold("mNextButton", false, typeof(Button));
            panel.Hold("mLoading", false);
        });
        Player.RegisterScene(Define.SCENE_CATEGORIES, () =>
        {
            Dispatchers();
            Player.Spawn<CategoryManager>();
            Player.Spawn<IxtaNix.CategoriesBuyVipPanel>("BuyVipPopup");
            // The detail controller is hidden first. Children it holds afterwards keep their own
            // active flag but stay out of the hierarchy until detail is shown.
            var detail = Player.Spawn<CategoryControllerByType>();
            detail.gameObject.SetActive(false);
            detail.Hold("itemVideoAndStory", false, typeof(CategoryItem));
            detail.listChildScrollHor = new List<ScrollRect>();
            // Each content name makes one hidden ScrollRect named list with a title text. The held
            // content child is first placed under detail, where Hold sets the detail field, and is
            // then moved under its list without keeping its world position. The same object ends
            // up in both the detail field and list.content.
            foreach (var content in new[] { "contentReal1st", "contentReal2nd" })
            {
                var list = Player.Spawn<ScrollRect>("list", detail.transform);
                Player.Spawn<TMPro.TMP_Text>("title", list.transform);
                list.content = (RectTransform)detail.Hold(content, true).transform;
                list.content.SetParent(list.transform, false);
                list.gameObject.SetActive(false);
                detail.listChildScrollHor.Add(list);
            }
        });
        Player.RegisterScene(Define.SCENE_MATH_STICKER, () =>
        {
            Dispatchers();
            var panel = Player.Spawn<PanelStickerMath>();
            panel.Hold("topicTemplate", false, typeof(TopicStickerMath), typeof(Image));
            panel.Hold("topicDetail", false);
            var popups = panel.Hold("canvasPopup", true).transform;
            // The register popup is held under the panel, which sets the panel's field, and is
            // then moved under the canvasPopup child.
            panel.Hold("registerPopup", false, typeof(StickerMathGateForFreeUser)).transform.SetParent(popups, false);
        });
    }
}
