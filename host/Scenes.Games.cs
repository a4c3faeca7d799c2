// The game scene: the part manager with its panels and character prefabs, and each platform's step prefab (inactive, under gameRoot).
using System;
using System.Collections.Generic;
using Game_1_Demo;
using QuanoLio;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityHost;

public static partial class SceneTable
{
    /// <summary>
    /// Spawns the named object under parent with the given components and hands back the GameObject
    /// that Player.Spawn returns.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] components) => Player.Spawn(name, parent, components);

    /// <summary>
    /// Spawns a T named "Game" plus the platform number under gameRoot, hides it, and stores its
    /// object at that index of gameType. For example, Template&lt;VideoGame&gt;(root, 7, gameType)
    /// makes "Game7" and fills gameType[7]. The list must already have a slot at that index, or the
    /// assignment throws.
    /// </summary>
    static T Template<T>(Transform gameRoot, int platform, List<GameObject> gameType) where T : Component
    {
        var game = Player.Spawn<T>("Game" + platform, gameRoot);
        game.gameObject.SetActive(false);
        gameType[platform] = game.gameObject;
        return game;
    }

    static partial void RegisterGames()
    {
        Player.RegisterScene(DEFINESchool.SCENE_GAME, () =>
        {
            Dispatchers();
            // These two are spawned only when no instance is set yet, so a second copy is not made
            // beside one that already exists.
            if (SoundManager.instance == null) Player.Spawn<SoundManager>();
            if (FullScreen.instance == null) Player.Spawn<FullScreen>();
            var canvas = Player.Spawn<Canvas>("Canvas");
            var manager = Player.Spawn<StatusManagerWhilePlayingGame>("GameManager", canvas.transform);
            // The gameRoot object is the parent of every platform template below.
            var root = manager.gameRoot = Obj("gameRoot", manager.transform).transform;
            manager.buttonPause = Obj("buttonPause", manager.transform, typeof(Button));
            manager.btnBack = Obj("btnBack", manager.transform);
            Obj("icon", manager.btnBack.transform);
            // The quit panel and the character prefabs sit in an inactive holder under the
            // manager. Copies taken from them are active, because each template is active itself.
            var prefabs = Prefabs(manager);
            manager.panelQuitPrefab = Obj("PanelQuit", prefabs, typeof(Canvas));
            manager.panelQuitPrefab.tag = "PanelQuit";
            // The characters a round may show, in CharacterID.TypeChar order.
            manager.listCharacter = new List<GameObject> { Obj("Owl", prefabs, typeof(SkeletonGraphic), typeof(CanvasGroup)) };
            // The intro's owl child is held active and gets an Animator. The whole intro panel is
            // then hidden, so its owl is not active in the hierarchy until the panel is shown.
            var intro = Player.Spawn<IntroPanelController>("mIntroStep", manager.transform);
            intro.Hold("owl", true).AddComponent<Animator>();
            intro.gameObject.SetActive(false);
            // The sticker and next-button children are held hidden inside a sticker panel that is
            // itself hidden once built.
            var sticker = Player.Spawn<RoundStickerPanelController>("mRoundSticker", manager.transform);
            sticker.Hold("mSticker", false);
            sticker.Hold("mNextButton", false);
            sticker.gameObject.SetActive(false);
            // There are 19 null slots, indexed 0 to 18. A platform with no template keeps null,
            // and 18 is the highest index filled here.
            var gameType = manager.GameType = new List<GameObject>(new GameObject[19]);

            // 1: picture choice.
            var form = Template<BindingDatasGame1>(root, 1, gameType).gameObject.AddComponent<Game1Form>();
            // Four options are built, and each option's Image and Button are added at the same
            // position, so image[i] and btn[i] belong to the same option. The buttons start
            // disabled, so a click command on an option fails until game code enables it.
            for (int i = 0; i < 4; i++)
            {
                var option = Obj("option" + i, form.transform, typeof(Image), typeof(Animator), typeof(Button));
                Obj("tick", option.transform);
                form.image.Add(option.GetComponent<Image>());
                form.btn.Add(option.GetComponent<Button>());
                option.GetComponent<Button>().enabled = false;
            }
            form.bg = Obj("bg", form.transform, typeof(Image));
            // The selection prefab lives in the form's own inactive holder, not in the manager's.
            form.prefabSelection = Obj("selection", Prefabs(form), typeof(Image));

            // 3: drag and drop.
            var dragDrop = Template<GameKeoThaController>(root, 3, gameType);
            // The drop area object holds both an Image and the drop handler, so a drag command
            // that names it as target reaches PlaceDropGameKeoTha.
            dragDrop.PlaceVungChon = Obj("PlaceVungChon", dragDrop.transform, typeof(Image), typeof(PlaceDropGameKeoTha)).transform;
            dragDrop.Progress = Obj("Progress", dragDrop.transform);
            // Progress holds two sliders, named left and right.
            Obj("left", dragDrop.Progress.transform, typeof(Slider));
            Obj("right", dragDrop.Progress.transform, typeof(Slider));
            var dragPrefabs = Prefabs(dragDrop);
            // The card prefab carries the drag item component and a Text child named value.
            dragDrop.ItemGameKeoThaPrefab = Obj("card", dragPrefabs, typeof(Image), typeof(CanvasGroup), typeof(ItemDragDropGameKeoTha));
            Obj("value", dragDrop.ItemGameKeoThaPrefab.transform, typeof(Text));
            dragDrop.itemSelection = Obj("selection", dragPrefabs, typeof(Image));

            // 7 and 16: video.
            var video = Template<VideoGame>(root, 7, gameType);
            video.tag = "Video";
            video.playerPrefab = Obj("player", Prefabs(video), typeof(VideoPlayer), typeof(RawImage));
            Obj("length", video.playerPrefab.transform, typeof(Text));
            // Platforms 7 and 16 share this one VideoGame object.
            gameType[16] = video.gameObject;

            // 8 and 11: speaking, with its tutorial.
            var speaking = Template<GameISpeakManager>(root, 8, gameType);
            // The speech controller is spawned under the speaking game, stored in its gameplay
            // field, and hidden before its own children are built.
            var speech = Player.Spawn<GameSpeechController>("gameplay", speaking.transform);
            speaking.Set("gameplay", speech.gameObject);
            speech.gameObject.SetActive(false);
            speech.Panel100Diem = Obj("Panel100Diem", speech.transform);
            // Panel100Diem gets three empty children named star, owlSlot and owl.
            foreach (var child in new[] { "star", "owlSlot", "owl" }) Obj(child, speech.Panel100Diem.transform);
            speech.ConHayDocTo = Obj("ConHayDocTo", speech.transform, typeof(Text));
            var speechPrefabs = Prefabs(speech);
            speech.ParticleStarPrefab = Obj("stars", speechPrefabs, typeof(starFxController));
            speech.ParticlePhaoGiay = Obj("firework", speechPrefabs);
            var tutorial = Player.Spawn<ISpeakTutorialController>("tutorial", speaking.transform);
            tutorial.owl = Obj("owl", tutorial.transform, typeof(Animator));
            tutorial.imgNum = new List<Image>();
            // The number images are named num1 to num3 and are added to imgNum in that order.
            for (int i = 1; i <= 3; i++) tutorial.imgNum.Add(Obj("num" + i, tutorial.transform, typeof(Image)).GetComponent<Image>());
            // Platforms 8 and 11 share this speaking object, tutorial included.
            gameType[11] = speaking.gameObject;

            // 18: flash-card story.
            var story = Template<GameFlashCardStoryController>(root, 18, gameType);
            // The story page prefab has a front side holding a TextStory text, a back side holding
            // an Image, and a page-number text. The story keeps the page's GameObject as its page
            // prefab.
            var page = Obj("page", Prefabs(story), typeof(FlashCardStoryPage), typeof(Canvas)).GetComponent<FlashCardStoryPage>();
            page.mFrontPage = Obj("front", page.transform);
            Obj("TextStory", page.mFrontPage.transform, typeof(TextMeshProUGUI));
            page.mBackPage = Obj("back", page.transform);
            Obj("Image", page.mBackPage.transform, typeof(Image));
            page.mPageNumberTxt = Obj("number", page.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            story.mPagePref = page.gameObject;
        });
    }
}
