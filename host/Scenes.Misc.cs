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
            Held(panel, "mNextButton", false, typeof(Button));
            Held(panel, "mLoading", false);
        });
        Player.RegisterScene(Define.SCENE_CATEGORIES, () =>
        {
            Dispatchers();
            Player.Spawn<CategoryManager>();
            var detail = Player.Spawn<CategoryControllerByType>();
            detail.gameObject.SetActive(false);
            Held(detail, "itemVideoAndStory", false, typeof(CategoryItem));
            detail.listChildScrollHor = new List<ScrollRect>();
            foreach (var content in new[] { "contentReal1st", "contentReal2nd" })
            {
                var list = Player.Spawn<ScrollRect>("list", detail.transform);
                Player.Spawn<TMPro.TMP_Text>("title", list.transform);
                list.content = (RectTransform)Held(detail, content, true).transform;
                list.content.SetParent(list.transform, false);
                list.gameObject.SetActive(false);
                detail.listChildScrollHor.Add(list);
            }
        });
        Player.RegisterScene(Define.SCENE_MATH_STICKER, () =>
        {
            Dispatchers();
            var panel = Player.Spawn<PanelStickerMath>();
            Held(panel, "topicTemplate", false, typeof(TopicStickerMath), typeof(Image));
            Held(panel, "topicDetail", false);
            var popups = Held(panel, "canvasPopup", true).transform;
            Held(panel, "registerPopup", false, typeof(StickerMathGateForFreeUser)).transform.SetParent(popups, false);
        });
    }

    /// <summary>A child object, active or not, holding the components, in the owner's serialized field of that name.</summary>
    static GameObject Held(Component owner, string field, bool active, params Type[] components)
    {
        var g = new GameObject(field, components);
        g.transform.SetParent(owner.transform, false);
        g.SetActive(active);
        FieldInfo f = null;
        for (var t = owner.GetType(); f == null; t = t.BaseType)
            f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        f.SetValue(owner, f.FieldType == typeof(GameObject) ? g : typeof(Transform).IsAssignableFrom(f.FieldType) ? g.transform : g.GetComponent(f.FieldType));
        return g;
    }
}
