/*
 * Drives the category browser, the lesson and round sticker panels, the maths sticker album with
 * its age gate, and the home scrolling background through the UnityHost player, asserting on scene
 * objects found by child name. Each test starts from LoadFirstScene, waits on server-backed API
 * data with Player.RunUntil, then advances simulated time with Player.Run or Player.Step before
 * reading widget state. Some tests write static state directly, such as
 * CategoryPointData.idStepCompleted, RemindLessonsForFreeUser.verifyStep and Time.timeScale, to
 * set up or reset a screen, so those writes must come before the scene load, Init call or input
 * that reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using QuanoLio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Categories, lesson and round stickers, the maths sticker album and its age gate, the scrolling background.</summary>
public class MiscTests : AppTest
{
    /// <summary>
    /// Resolved on each access, so it reads the current APIRequest.instance even after scenes
    /// reload.
    /// </summary>
    static APIRequest Api => APIRequest.instance;
    /// <summary>
    /// Falls back to -1 when no user id has been stored yet; the tests that use it create or sign
    /// in a user first.
    /// </summary>
    static int UserId => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);

    /// <summary>
    /// Transform.Find with a plain name looks only at direct children and returns null when absent,
    /// so a renamed child surfaces as a NullReferenceException rather than a failed assertion.
    /// </summary>
    static GameObject Child(Component c, string name) => c.transform.Find(name).gameObject;

    /// <summary>
    /// Reads the TMP_Text on a direct child; as with Child, a missing child or component throws.
    /// </summary>
    static string Text(Component c, string child) => c.transform.Find(child).GetComponent<TMP_Text>().text;

    [Fact]
    public void CategoryListsPageSixAtATimeAndMarkCompletedItems()
    {
        LoadFirstScene();
        // Set before the scene loads so the category items mark steps 2 and 102 as completed,
        // which the Marks helper below shows as 2* and 102*.
        CategoryPointData.idStepCompleted = new List<int> { 2, 102 };
        SceneManager.LoadScene(Define.SCENE_CATEGORIES);
        // The screen fetches the server's categories: a video one and a story one.
        Assert.True(Player.RunUntil(() => Api.dataCategories.resultCode == 1 && Player.RequestsInFlight == 0));
        Player.Step();
        Assert.True(Child(CategoryManager.Instance, "btnVideo").activeSelf && Child(CategoryManager.Instance, "btnStory").activeSelf);

        CategoryManager.Instance.OnClickCategory(1);
        var detail = Object.FindObjectOfType<CategoryControllerByType>();
        // These local helpers query the list content again on each call, so every read reflects
        // the page currently shown.
        CategoryItem[] Shown(int list) => detail.listChildScrollHor[list].content.GetComponentsInChildren<CategoryItem>();
        // Builds a comma list of item ids with a star after each one whose status image uses the
        // spriteCompleted sprite, for example 1,2*,3 when only step 2 is completed.
        string Marks(int list) => string.Join(",", Shown(list).Select(i => i.id + (Child(i, "imgStatus").GetComponent<Image>().sprite.name == "spriteCompleted" ? "*" : "")));
        Assert.Equal(1, CategoryTabRecentPlay.categoryType);
        Assert.Equal("Songs", Text(detail.listChildScrollHor[0], "title"));
        // The first list holds 14 items shown six per page: 1-6 here, then 7-12, then 13-14. The
        // three-item second list fits on one page, so neither of its arrows shows.
        Assert.Equal("1,2*,3,4,5,6", Marks(0));
        Assert.Equal("101,102*,103", Marks(1));
        Assert.Equal("Song 1", Text(Shown(0)[0], "textName"));
        Assert.True(detail.itemNext1st.activeSelf && !detail.itemPrevious1st.activeSelf);
        Assert.False(detail.itemNext2nd.activeSelf || detail.itemPrevious2nd.activeSelf);

        // true pages forward and false pages back; the next arrow hides on the last page, and the
        // previous arrow shows on any page after the first.
        detail.OnClickNext_1st(true);
        Assert.Equal("7,8,9,10,11,12", Marks(0));
        Assert.True(detail.itemNext1st.activeSelf && detail.itemPrevious1st.activeSelf);
        detail.OnClickNext_1st(true);
        Assert.Equal("13,14", Marks(0));
        Assert.True(!detail.itemNext1st.activeSelf && detail.itemPrevious1st.activeSelf);
        detail.OnClickNext_1st(false);
        Assert.Equal("7,8,9,10,11,12", Marks(0));

        // Going back hides the detail view, resets categoryType to -1 and counts one back
        // navigation in countBackCategory.
        detail.OnClickBackBtn();
        Assert.False(detail.gameObject.activeSelf);
        Assert.Equal(-1, CategoryTabRecentPlay.categoryType);
        Assert.Equal(1, DataManager.Instance.jalnenixCategoryConfig.countBackCategory);
        Assert.True(Child(CategoryManager.Instance, "btnVideo").activeSelf);
        // The stories have one list: the videos' second list is hidden.
        CategoryManager.Instance.OnClickCategory(2);
        Assert.Equal(("Fairy tales", false), (Text(detail.listChildScrollHor[0], "title"), detail.listChildScrollHor[1].gameObject.activeSelf));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void LessonStickersShowTheFinishStickerThenGoHomeWithTheVotePopup()
    {
        LoadFirstScene();
        DataManager.Instance.jalnenixKeyInt.idLesson = 1001;
        // The lesson id is stored before fetching so the sticker scene reads the same lesson; the
        // wait also requires the finish sticker image to be saved at its local GamesByPart path.
        IntroGamesController.GetLessonOverviewAPI(1001).Forget();
        Assert.True(Player.RunUntil(() => Api.IsValidLessonOverview(1001) &&
            File.Exists(LocalPathUtils.GetIntroGamesLocalPath("GamesByPart", Api.dataTutorialSchool.data.stickerFinishUrl))));
        SceneManager.LoadScene(DEFINESchool.SCENE_LESSON_STICKERS);
        var panel = Object.FindObjectOfType<LessonStickersPanelController>();
        // The background is set by 4.8 s, but the next button only appears between 4.8 and 5.1 s.
        Player.Run(4.8f);
        Assert.NotNull(Child(panel, "mBg").GetComponent<Image>().sprite);
        Assert.False(Child(panel, "mNextButton").activeSelf);
        Player.Run(0.3f);
        Assert.True(Child(panel, "mNextButton").activeSelf);

        // Next shows the loading overlay and switches to portrait at once, then within 0.6 s opens
        // home with the vote popup flag raised.
        panel.OnClickNext();
        Assert.True(Child(panel, "mLoading").activeSelf);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Player.Run(0.6f);
        Assert.True(DataManager.Instance.quanoLioConfig._isShowPopupVoteEnergy);
        Assert.Equal(DEFINESchool.SCENE_HOME, SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void RoundStickerCheersWhileTheGameIsPausedThenResumesTheStep()
    {
        LoadFirstScene();
        IntroGamesController.GetGameDatasByPart(2011).Forget();
        // Fetches part 2011 and waits until the sticker image for step 3005, round 1, is cached
        // locally before the panel asks for it.
        Assert.True(Player.RunUntil(() => Api.IsValidPartInfo(2011) &&
            File.Exists(LocalPathUtils.GetIntroGamesLocalPath("GamesByPart", Api.GetRoundStickerURL(3005, 1)))));
        // As the game scene holds it: hidden until a round ends; StatusManagerWhilePlayingGame drives it.
        var panel = Player.Spawn<RoundStickerPanelController>();
        Child(panel, "mNextButton").SetActive(false);
        Child(panel, "mSticker").SetActive(false);
        panel.gameObject.SetActive(false);
        // Stays -1 unless the resume callback fires with the step id.
        int resumed = -1;
        panel.LoadBg(2011);
        panel.RegisterResumeGameCallback(step => resumed = step);
        // Time and audio are paused before Init; the assertions below expect the panel's timing to
        // advance anyway and its next button to restore both.
        Time.timeScale = 0;
        AudioListener.pause = true;
        panel.Init(3005, 1);
        Player.Run(0.5f);
        Assert.True(Child(panel, "mSticker").activeSelf);
        Assert.NotNull(Child(panel, "mSticker").GetComponent<Image>().sprite);
        Assert.NotNull(Child(panel, "mBg").GetComponent<Image>().sprite);
        Assert.NotNull(GameObject.Find("firework(Clone)"));
        // At 2.95 s the firework is gone and the next button is still hidden; it appears by 3.05
        // s.
        Player.Run(2.45f);
        Assert.Null(GameObject.Find("firework(Clone)"));
        Assert.False(Child(panel, "mNextButton").activeSelf);
        Player.Run(0.1f);
        Assert.True(Child(panel, "mNextButton").activeSelf);

        Child(panel, "mNextButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(3005, resumed);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.False(Child(panel, "mNextButton").activeSelf);
        // ResetPanel returns the panel and its sticker to their hidden starting state.
        panel.ResetPanel();
        Assert.False(panel.gameObject.activeSelf || Child(panel, "mSticker").activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    static TopicStickerMath[] OpenStickerAlbum()
    {
        SceneManager.LoadScene(Define.SCENE_MATH_STICKER);
        Player.RunUntil(() => Object.FindObjectsOfType<TopicStickerMath>().Length == 2);
        // Ordering by topic id keeps index 0 and index 1 pointing at the same topics on every
        // load.
        return Object.FindObjectsOfType<TopicStickerMath>().OrderBy(t => t.GetTopicId()).ToArray();
    }

    [Fact]
    public void StickerTopicsCountTheProfilesStickersAndOnlyTheFirstIsOpenWithoutVip()
    {
        LoadFirstScene();
        Assert.True(Await<bool>(cb => Api.ApiCreateNewUser(cb)));
        // Three stickers are unlocked on the backend account, then profile and user info are
        // fetched again so the app sees them.
        Backend.GetAccount(UserId).UnlockedStickers.AddRange(new[] { "1", "3", "4" });
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        Assert.True(Await<bool>(cb => Api.ApiUserInfo(UserId.ToString(), cb)));
        var topics = OpenStickerAlbum();
        // The three unlocked ids are expected to count as 1 of 2 in Animals and 2 of 2 in Family;
        // without VIP only the first topic is open.
        Assert.Equal(new[] { "Animals 1/2 open", "Family 2/2 locked" }, topics.Select(t =>
            Text(t, "topicNameText") + " " + Text(t, "stickersCount") + (Child(t, "mLockPanel").activeSelf ? " locked" : " open")));

        var panel = PanelStickerMath.instance;
        // A locked topic opens the free-user gate instead of the detail panel.
        topics[1].OnClickTopic(false);
        Assert.False(Child(panel, "topicDetail").activeSelf);
        Assert.True(Object.FindObjectOfType<StickerMathGateForFreeUser>() != null);
        topics[0].OnClickTopic(false);
        Assert.True(Child(panel, "topicDetail").activeSelf);
        Assert.Equal("Animals", Text(panel, "detailName"));
        Assert.Equal("1/2", Text(panel, "detailCount"));

        // Thirty maths VIP days, picked up through ApiUserInfo and a fresh album load, unlock both
        // topics.
        Backend.SetVipDays(UserId, 0, daysMath: 30);
        Assert.True(Await<bool>(cb => Api.ApiUserInfo(UserId.ToString(), cb)));
        topics = OpenStickerAlbum();
        Assert.All(topics, t => Assert.False(Child(t, "mLockPanel").activeSelf));
        topics[1].OnClickTopic(false);
        Assert.Equal("Family", Text(PanelStickerMath.instance, "detailName"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AgeGateVerifiesABirthYearInTheConfiguredRangeThenOpensRegistration()
    {
        // The range comes from the remote config the first scene loads.
        LoadFirstScene();
        // Without VIP the second topic is locked, so tapping it opens the age gate.
        OpenStickerAlbum()[1].OnClickTopic(false);
        Player.Step();
        var gate = Object.FindObjectOfType<StickerMathGateForFreeUser>();
        var year = Child(gate, "ipfYear").GetComponent<TMP_InputField>();
        // Reset because verifyStep is static and can carry over from an earlier test; a two-digit
        // entry leaves it at 0.
        RemindLessonsForFreeUser.verifyStep = 0;
        year.text = "20";
        Assert.Equal(0, RemindLessonsForFreeUser.verifyStep);
        // With the range 4 to 10, ages 10 and 4 pass and give step 6, while 11 and 3 fall outside
        // and give step 5. The Select is lazy, so each year is typed only when ToArray runs.
        var steps = new[] { 11, 10, 4, 3 }.Select(age => { year.text = (DateTime.Now.Year - age).ToString(); return RemindLessonsForFreeUser.verifyStep; });
        Assert.Equal(new[] { 5, 6, 6, 5 }, steps.ToArray());
        // A non-numeric year gives step 5, like an out-of-range age, and is still echoed in the
        // confirm text.
        year.text = "abcd";
        Assert.Equal(5, RemindLessonsForFreeUser.verifyStep);
        Assert.Equal((4, 10), (RemindLessonsForFreeUser.minAge, RemindLessonsForFreeUser.maxAge));
        Assert.Equal("abcd", Text(gate, "txtYearConfirm"));
        // Verifying puts a waiting spinner on the popup canvas and, within 0.2 s, loads the
        // free-user registration scene.
        Assert.NotNull(PanelStickerMath.instance.GetCanvasPopupTransform().Find("WaitingCycle"));
        Player.Run(0.2f);
        Assert.Equal(Define.SCENE_MATH_MHBL_FREE_USER, SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void BackgroundTakesTheThemeAndFollowsTheScrollAsTheWheelsTurn()
    {
        LoadFirstScene();
        // Puts a blank image where the theme's home background path points, so the scroll's
        // material receives a real Texture2D.
        Directory.CreateDirectory(Path.Combine(DataPath, "theme"));
        File.Copy(Path.Combine(Server.BackendServer.DefaultDataFolder, "files", "blank.png"), Path.Combine(DataPath, "theme", "bg.png"));
        Api.themeInApp = new ThemeResponse { bgFolder = { bg_Home_long = "/theme/bg.png" } };
        SceneManager.LoadScene(Define.SCENE_HOME);
        Player.Step();
        var scroll = Object.FindObjectOfType<MyScrollRect>();
        var wheels = new[] { new GameObject("wheel1").transform, new GameObject("wheel2").transform };
        foreach (var wheel in wheels) scroll.GetComponent<WheelRotatingManager>().AddWheel(wheel);
        var material = scroll.GetComponent<MeshRenderer>().material;
        Assert.True(material.mainTexture is Texture2D);

        // The call command goes through MyScrollRect's property setter, which moves the background
        // texture and turns each registered wheel.
        Program.Command("call MyScrollRect.set_horizontalNormalizedPosition 0.5");
        // The expected x offset is 0.5 - 0.41/5 = 0.418, compared to four decimal places.
        Assert.Equal(0.5f - 0.41f / 5f, material.mainTextureOffset.x, 4);
        Assert.All(wheels, w => Assert.Equal(Quaternion.Euler(0, 0, 7500), w.localRotation));
        Assert.Empty(Player.Exceptions);
    }
}
