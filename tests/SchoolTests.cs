/*
 * Drives the School scenes end to end: each test loads a scene with SceneManager, presses its
 * buttons by calling their handlers directly or through Program.Command, and reads private fields
 * by reflection to check what is shown. Most tests first call SignIn, which creates a user through
 * APIRequest and returns its Backend account; they then seed that account's part scores, energy
 * votes or start level before opening a scene, so the scene loads that state from the server.
 * Device state is set through PlayerPrefs and the GameData folder. Until is the shared wait: it
 * runs Player frames until a condition holds or an exception appears, and WaitForParts and
 * OpenFromAllLessons build on it. Opened collects the URLs a handler opens by capturing Console
 * output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using QuanoLio;
using Server;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The School screens, built from the scene table and driven through their buttons, against the backend stand-in.</summary>
public class SchoolTests : AppTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, but _currentMenu is static, so it is reset here
    /// to keep a tab chosen in one test from carrying into the next.
    /// </summary>
    public SchoolTests() => DEFINESchool._currentMenu = BottomMenuSchool.NONE;

    /// <summary>
    /// Looks up the field on the runtime type, public or private. GetField with these flags does
    /// not find private fields declared on a base class. A wrong name gives a null FieldInfo, so
    /// GetValue throws, and a wrong T throws InvalidCastException.
    /// </summary>
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

    static string Text(object owner, string name) => Field<TMP_Text>(owner, name).text;
    /// <summary>
    /// Uses activeSelf, not activeInHierarchy, so an object whose own flag is on still counts as
    /// shown under an inactive parent.
    /// </summary>
    static bool Shown(object owner, string name) => Field<GameObject>(owner, name).activeSelf;
    /// <summary>
    /// Find returns null when no active object of the type exists, and All returns an empty array,
    /// so both can be used directly in wait conditions.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Runs until the condition holds, then one frame more so that what it made has started.</summary>
    static void Until(Func<bool> condition)
    {
        // The exception check stops the wait early, so an error fails the test with its own
        // message rather than a timeout. Assert.Empty runs after the extra Step, so an exception
        // thrown in that frame also fails the test.
        Assert.True(Player.RunUntil(() => condition() || Player.Exceptions.Count > 0, 15), "timed out");
        Player.Step();
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>A new account signed in on this device, as the onboarding's free trial makes it.</summary>
    Account SignIn()
    {
        LoadFirstScene();
        // The next line finds the account by the user id that user creation leaves in PlayerPrefs
        // under KEY_USER_ID.
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiCreateNewUser(cb)));
        return Backend.GetAccount(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID));
    }

    /// <summary>A part's score on the server, as the game scene uploads it, with one (step, content, point) per round.</summary>
    static void Score(Account account, int lesson, int part, float score, params (string step, string content, float point)[] rounds)
    {
        var steps = new JObject();
        // Each round becomes steps[step].result["1"]; for example ("3002", "cat", 70) gives
        // {"3002":{"result":{"1":{"content":"cat","point":70}}}}. Two rounds with the same step
        // overwrite each other.
        foreach (var r in rounds) steps[r.step] = new JObject { ["result"] = new JObject { ["1"] = new JObject { ["content"] = r.content, ["point"] = r.point } } };
        // PartScores is keyed by part id, so scoring a part twice replaces it. Level 224 and unit
        // 101 are fixed. The last-lesson ids follow the latest call, so the lesson scored last is
        // the one the account resumes.
        account.PartScores[part] = new PartScore { LevelId = 224, UnitId = 101, LessonId = lesson, PartId = part, Score = score, Steps = steps };
        (account.LastLevelId, account.LastUnitId, account.LastLessonId) = (224, 101, lesson);
    }

    static void OpenHome()
    {
        SceneManager.LoadScene("School_Home");
        // Either panel can appear: a level whose lessons are all finished shows the end-of-level
        // panel instead of a lesson card.
        Until(() => Find<LessonSchool>() != null || Find<HomeEndLevelSchool>() != null);
    }

    /// <summary>The lesson's media are on this device, as the download panel leaves them.</summary>
    static void Downloaded(int lesson)
    {
        // The key holds a single lesson id, so marking a second lesson replaces the first. The
        // folder is created empty, alongside the key.
        PlayerPrefs.SetInt(DEFINESchool.LESSON_HAS_DOWNLOADED, lesson);
        Directory.CreateDirectory($"{Application.persistentDataPath}/GameData/{lesson}");
    }

    /// <summary>
    /// Single throws when no row or several rows carry the name, so a missing or duplicated part
    /// fails here.
    /// </summary>
    static HomePartSchool Part(string name) => All<HomePartSchool>().Single(p => p._data._name == name);

    /// <summary>Waits for the part rows, the requests they start and the panel swap after the loading circle.</summary>
    static void WaitForParts()
    {
        // Rows appear before the requests they start have finished, so both conditions are needed
        // before the rows' data can be read.
        Until(() => All<HomePartSchool>().Length > 0 && Player.RequestsInFlight == 0);
        Player.Run(0.3f);
    }

    /// <summary>Opens a lesson from the all-lesson list; a downloaded one comes back on the home with its parts.</summary>
    static void OpenFromAllLessons(int lesson)
    {
        Find<HomeManagerSchool>().OnClickTopicList();
        Until(() => All<AllLessonItem>().Length > 0);
        All<AllLessonItem>().Single(i => i._lessonInfo._idLesson == lesson).OnClickLesson();
        // The lesson opens back on the home scene, so the wait covers both the scene change and
        // the new part rows.
        Until(() => Scene == "School_Home" && All<HomePartSchool>().Length > 0);
        WaitForParts();
    }

    static string[] Opened(Action act)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        // finally puts the console back even when act throws, so a failure does not swallow the
        // output of later tests.
        try { act(); }
        finally { Console.SetOut(console); }
        // Keeps only "OpenURL " lines and drops the 8-character prefix, so "OpenURL x" yields "x",
        // in the order the URLs were opened.
        return output.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8)).ToArray();
    }

    [Fact]
    public void ALevelChosenFromTheServerListIsStoredAndOpensItsHome()
    {
        // With start level 225 the second of the three server levels is marked current and the
        // third is locked, as the flags asserted below show.
        SignIn().SchoolStartLevel = 225;
        OpenHome();
        Find<HomeManagerSchool>().OnClickListLevel();
        // The first item's vocabulary text is empty until the server list has been applied.
        Until(() => Text(Find<LevelItemSchool>(), "_txtVocab") != "");
        var levels = All<LevelItemSchool>();
        Assert.Equal(new[] { "120 words", "150 words", "180 words" }, levels.Select(l => Text(l, "_txtVocab")));
        Assert.Equal(new[] { false, true, false }, levels.Select(l => Shown(l, "_objCurrent")));
        Assert.Equal(new[] { false, false, true }, levels.Select(l => Shown(l, "_objLock")));

        // Tapping the locked level leaves the level screen open. Tapping the first one stores 224
        // in PlayerPrefs and DataManager and goes home.
        levels[2].OnClickLevel();
        Assert.Equal("School_Level", Scene);
        levels[0].OnClickLevel();
        Assert.Equal("School_Home", Scene);
        Assert.Equal((224, 1, 224), (PlayerPrefs.GetInt("LevelId"), DataManager.Instance.jalnenixKeyInt.level, DataManager.Instance.getIdLevel()));
        Until(() => Find<LessonSchool>() != null);
        Assert.Equal("Level 1", Text(Find<HomeUIManagerSchool>(), "_txtLevel"));
    }

    [Fact]
    public void TheHomeShowsTheCurrentLessonAndItsPartsWithTheProfileScores()
    {
        // An 80 on part 2011 completes the warm-up, which makes Practice the current part and
        // keeps Wrap-up locked.
        Score(SignIn(), 1001, 2011, 80);
        Downloaded(1001);
        OpenHome();
        var ui = Find<HomeUIManagerSchool>();
        Assert.True(Shown(ui, "_panelHome") && !Shown(ui, "_panelLoading"));
        Assert.Equal("1A", Text(ui, "_txtTitle"));
        var card = Find<LessonSchool>();
        Assert.Equal(("Unit 1 - Xin chào!", "Chào hỏi", "Lesson 1 - Unit 1"), (card._txtUnit.text, card._txtLesson.text, card._txtLessonNum.text));
        Assert.NotNull(Find<HomeTodaySchool>());

        card.OnClickLesson();
        WaitForParts();
        Assert.True(Shown(ui, "_panelPart") && !Shown(ui, "_panelHome"));
        Assert.Equal(("Lesson 1", "Chào hỏi"), (Text(ui, "_txtLessonNum"), Text(ui, "_txtLessonName")));
        Assert.Equal(new[] { "Warm-up", "Practice", "Wrap-up", "Report" }, All<HomePartSchool>().Select(p => p._data._name));
        (HomePartSchool warm, HomePartSchool practice, HomePartSchool wrap) = (Part("Warm-up"), Part("Practice"), Part("Wrap-up"));
        // A completed part shows its "_on" icon and its score on the normal colour. The current
        // part gets the selected colour and the learn icon, and a locked part its "_off" icon.
        Assert.Equal((80, true, PART_TYPE.WarmUp, "WarmUp_on"), (warm._data._scorePart, warm._data._isCompletePart, warm._config._partType, Field<Image>(warm, "_icon").sprite.name));
        Assert.Equal(warm._config._colorNormal, Field<Image>(warm, "_imgBackground").color);
        Assert.True(practice._data._isCurrentActive && Shown(practice, "_iconLearn"));
        Assert.Equal(practice._config._colorSelected, Field<Image>(practice, "_imgBackground").color);
        Assert.Equal(("WrapUp_off", false), (Field<Image>(wrap, "_icon").sprite.name, wrap._data._isCurrentActive));
    }

    [Fact]
    public void AnOpenPartFetchesItsGamesAndGoesToTheGameSceneALockedOneDoesNot()
    {
        // With no scores the warm-up is the only open part, so Wrap-up is the locked one.
        SignIn();
        Downloaded(1001);
        OpenHome();
        Find<LessonSchool>().OnClickLesson();
        WaitForParts();
        Part("Wrap-up").OnClickPart();
        // After the locked tap the scene stays on the home and no part id is stored, which the
        // zero checks.
        Player.Run(0.5f);
        Assert.Equal(("School_Home", 0), (Scene, DataManager.Instance.getIdPart()));

        Part("Warm-up").OnClickPart();
        Until(() => Scene == "LorrorixSchoolGame");
        Assert.Equal((2011, "WARM_UP", 1001), (DataManager.Instance.getIdPart(), DataManager.Instance.getPartCode(), DataManager.Instance.getIdLesson()));
        // The game ids come from the server's list for part 2011, so each part opens its own
        // games.
        Assert.Equal(new[] { 3001, 3005 }, APIRequest.instance.dataListGame.games.Select(g => g.id));
    }

    [Fact]
    public void TheSecondPartRowTappedThroughTheHostOpensPracticeWithItsOwnGames()
    {
        Score(SignIn(), 1001, 2011, 80);
        Downloaded(1001);
        OpenHome();
        Program.Command("call LessonSchool.OnClickLesson");
        WaitForParts();
        // The asserted id 2012 shows that "#2" selects the Practice row.
        Program.Command("call HomePartSchool#2.OnClickPart");
        Until(() => Scene == "LorrorixSchoolGame");
        Assert.Equal((2012, "PRACTICE"), (DataManager.Instance.getIdPart(), DataManager.Instance.getPartCode()));
        Assert.Equal(new[] { 3002, 3003 }, APIRequest.instance.dataListGame.games.Select(g => g.id));
    }

    [Fact]
    public void APartWhoseGameListFailsUnblocksTheHomeAndShowsTheNetworkError()
    {
        SignIn();
        Downloaded(1001);
        OpenHome();
        Find<LessonSchool>().OnClickLesson();
        WaitForParts();
        // The backend is stopped only after the parts have loaded, so the game-list request is the
        // one that fails.
        StopBackend();
        Part("Warm-up").OnClickPart();
        // The result of RunUntil is not asserted, because the test only needs to wait; exceptions
        // are checked separately just below.
        Player.RunUntil(() => Player.RequestsInFlight == 0, 5);
        Player.Run(0.2f);
        Assert.Empty(Player.Exceptions);
        Assert.Equal("School_Home", Scene);
        Assert.False(Shown(Find<HomeUIManagerSchool>(), "_blockInput"));
        // GameObject.Find matches by name, and Instantiate appends "(Clone)", so this finds the
        // popup the failure creates.
        Assert.NotNull(GameObject.Find("_popupNetworkError(Clone)"));
    }

    [Fact]
    public void TheAllLessonListStraightAfterSigningInOpensALessonsDownloadAndGoesBack()
    {
        SignIn();
        OpenHome();
        // Opens the list scene by name instead of from the home, right after sign-in, before any
        // lesson has been opened.
        Program.Command("scene School_AllLesson");
        Until(() => All<AllLessonItem>().Length > 0);
        Program.Command("call AllLessonItem#2.OnClickLesson");
        Until(() => Shown(Find<AllLessonControllerSchool>(), "_panelDownload"));
        Program.Command("call AllLessonControllerSchool.OnClickBack");
        Until(() => Scene == "School_Home");
    }

    [Fact]
    public void ALessonNotYetDownloadedShowsTheDownloadPanelInsteadOfItsParts()
    {
        // Nothing is marked downloaded, so tapping the lesson gives the download panel and no part
        // rows.
        SignIn();
        OpenHome();
        Find<LessonSchool>().OnClickLesson();
        Until(() => Shown(Find<HomeUIManagerSchool>(), "_panelDownload"));
        Assert.Empty(All<HomePartSchool>());
        // Reporting a finished download builds the four rows without reopening the lesson.
        Find<HomeManagerSchool>().OnClickDownloadSuccess();
        WaitForParts();
        Assert.Equal(4, All<HomePartSchool>().Length);
    }

    [Fact]
    public void TheAllLessonListShowsUnitsAndOpensALessonOnTheHome()
    {
        Score(SignIn(), 1001, 2011, 80);
        OpenHome();
        Find<HomeManagerSchool>().OnClickTopicList();
        Player.Run(0.5f);
        var units = All<AllLessonUnit>();
        Assert.Equal(new[] { "Unit 1 - Xin chào!", "Unit 2 - Gia đình em" }, units.Select(u => Text(u, "_txtName")));
        Assert.Equal(new[] { "Chào hỏi", "Tên mình là..." }, units[0]._items.Select(i => Text(i, "_txtNameVi")));
        Assert.Equal(new Color32(255, 200, 0, 255), Field<Image>(units[0], "_imgHeader").color);
        // Only the first item carries the next-lesson marker.
        Assert.Equal(new[] { true, false, false, false }, All<AllLessonItem>().Select(i => Shown(i, "_objNext")));
        Assert.Equal("Level 1", Text(Find<AllLessonControllerSchool>(), "_txtName"));

        All<AllLessonItem>().Single(i => i._lessonInfo._idLesson == 1003).OnClickLesson();
        Until(() => Shown(Find<AllLessonControllerSchool>(), "_panelDownload"));
        // Lesson 1003 is not downloaded, so a finished download has to be reported before it opens
        // on the home. Its warm-up id 2031 fits the 2000 + lesson digit × 10 + part pattern used
        // further down.
        Find<AllLessonControllerSchool>().DownloadSuccessed();
        Until(() => Scene == "School_Home" && All<HomePartSchool>().Length > 0);
        WaitForParts();
        Assert.Equal(("Lesson 1", "Bố và mẹ"), (Text(Find<HomeUIManagerSchool>(), "_txtLessonNum"), Text(Find<HomeUIManagerSchool>(), "_txtLessonName")));
        Assert.Equal(2031, Part("Warm-up")._data._idPart);
    }

    [Fact]
    public void TheReportPartOfAFinishedLessonShowsTheLessonReportFromTheServer()
    {
        var account = SignIn();
        // Each step id puts its content into one report list: 3005 and 3002 go to reading, 3003 to
        // listening and 3004 to speaking, as the line checks below show.
        Score(account, 1001, 2011, 90, ("3005", "Hello, I'm Nam.", 90));
        Score(account, 1001, 2012, 65, ("3002", "cat", 70), ("3003", "dog", 60));
        Score(account, 1001, 2013, 50, ("3004", "hello", 50));
        // A stored vote of 4 lights four energy stars on the report.
        account.EnergyVotes[1001] = 4;
        Downloaded(1001);
        OpenHome();
        OpenFromAllLessons(1001);
        var report = Part("Report");
        Assert.True(report._data._isCurrentActive);
        Assert.Equal(68, report._data._scorePart);

        report.OnClickPart();
        Until(() => Find<LessonReportSchool>() != null);
        var panel = Find<LessonReportSchool>();
        // Each skill count is read from the first text in that field's list.
        Assert.Equal(new[] { "3", "1", "0" }, new[] { "_txtSkill1", "_txtSkill2", "_txtSkill3" }.Select(l => Field<List<TextMeshProUGUI>>(panel, l)[0].text));
        Assert.Equal(("Level1", "Lớp đã học 3/592 từ vựng", "Chào hỏi"), (Text(panel, "_txtLevel"), Text(panel, "_txtWorkProgress"), Text(panel, "_txtNameLesson")));
        Assert.Equal(new[] { "Hello, I'm Nam.", "cat" }, All<LineReadingSchool>().Select(l => Text(l, "_txtName")));
        Assert.Equal("dog", Text(Find<LineListeningSchool>(), "_txtName"));
        Assert.Equal("hello", Text(Find<LineSpeakingSchool>(), "_txtName"));
        Find<LineSpeakingSchool>().OnClickDefaultSpeak();
        Until(() => Field<AudioSource>(panel, "audioSource").isPlaying);
        Assert.False(Field<Transform>(panel, "_writingParent").gameObject.activeSelf);
        Assert.Equal(4, Field<List<Image>>(panel, "_starEnergy").Count(s => s.sprite.name == "_starONSmall"));

        // Share opens a single URL built from the profile id, lesson 1001 and the language.
        Assert.Equal(new[] { $"https://app.learning.example/LessonReportSchool.html?profileid={account.ProfileId}&lessonid=1001&lang=vi" }, Opened(panel.OnClickShare));
        panel.OnClickBack();
        Player.Run(0.5f);
        Assert.Null(Find<LessonReportSchool>());
        Assert.True(Shown(Find<HomeUIManagerSchool>(), "_panelPart"));
    }

    [Fact]
    public void AFinishedLessonKeepsAZeroScorePartLockedAndItsReportOpensWithoutItsLevelInTheProfile()
    {
        var account = SignIn();
        Score(account, 1001, 2011, 80);
        // A zero score keeps Practice locked, even though the parts before and after it are
        // scored.
        Score(account, 1001, 2012, 0);
        Score(account, 1001, 2013, 50);
        Downloaded(1001);
        OpenHome();
        OpenFromAllLessons(1001);
        var practice = Part("Practice");
        practice.setPartJalnenixCall(false);
        Assert.False(practice._data._isCurrentActive || Shown(practice, "_iconLearn"));

        // Removing level 224 from the cached profile makes the report fall back to 0 learned words
        // rather than fail.
        APIRequest.instance.profileUser.data.levelInfosSchool.Remove("224");
        Part("Report").OnClickPart();
        Until(() => Find<LessonReportSchool>() != null);
        Assert.Equal("Lớp đã học 0/592 từ vựng", Text(Find<LessonReportSchool>(), "_txtWorkProgress"));
    }

    [Fact]
    public void TheVotePanelShownOnReturnFromTheLessonSendsTheStarsChosen()
    {
        var account = SignIn();
        Downloaded(1001);
        OpenHome();
        Find<LessonSchool>().OnClickLesson();
        WaitForParts();
        // Going home again with this flag set brings up the vote panel.
        DataManager.Instance.quanoLioConfig._isShowPopupVoteEnergy = true; // as the lesson-stickers scene sets it before going home
        OpenHome();
        Until(() => Find<PanelVoteEnergy>() != null);
        var vote = Find<PanelVoteEnergy>();
        // OnRate(2) lights three stars, so the index counts from zero. The vote is stored at once
        // as "lesson,stars", before it is sent.
        vote.OnRate(2);
        Assert.Equal(new[] { "_spStarON", "_spStarON", "_spStarON", "_spStarOFF", "_spStarOFF" }, Field<List<Image>>(vote, "_stars").Select(s => s.sprite.name));
        Assert.Equal("1001,3", PlayerPrefs.GetString(DEFINESchool.JSON_ENERGY));
        vote.OnSend();
        Until(() => Find<PanelVoteEnergy>() == null);
        // Sending records the vote on the account and deletes the stored string.
        Assert.Equal(3, account.EnergyVotes[1001]);
        Assert.False(PlayerPrefs.HasKey(DEFINESchool.JSON_ENERGY));
    }

    [Fact]
    public void AVoteClosedUnsentIsSentAtTheNextHomeLoad()
    {
        var account = SignIn();
        // A vote stored but never sent is sent when the home loads, and the key is then removed.
        PlayerPrefs.SetString(DEFINESchool.JSON_ENERGY, "1002,2");
        OpenHome();
        Until(() => !PlayerPrefs.HasKey(DEFINESchool.JSON_ENERGY));
        Assert.Equal(2, account.EnergyVotes[1002]);
    }

    [Fact]
    public void AFinishedLevelShowsTheEndOfLevelPanelInsteadOfALesson()
    {
        var account = SignIn();
        foreach (int lesson in new[] { 1001, 1002, 1003, 1004 })
            foreach (int part in new[] { 1, 2, 3 }) Score(account, lesson, 2000 + (lesson - 1000) * 10 + part, 100);
        OpenHome();
        Assert.Null(Find<LessonSchool>());
        // The title text contains two spaces before the level number.
        Assert.Equal("HẾT LEVEL  1", Text(Find<HomeEndLevelSchool>(), "_txtTitle"));
    }

    [Fact]
    public void TheTeacherGuideShowsTheLessonTutorialAndOpensItsVideo()
    {
        SignIn();
        Downloaded(1001);
        OpenHome();
        Find<LessonSchool>().OnClickLesson();
        WaitForParts();
        Find<HomeManagerSchool>().OnClickLearnGuide();
        Until(() => Find<LearnTutorialPartSchool>() != null);
        var guide = Find<LearnTutorialPartSchool>();
        Assert.Equal(("Week 1", "Greetings", "Hello! Goodbye!"), (Text(guide, "_txtWeek"), Text(guide, "_txtName"), Text(guide, "_txtSentense")));
        // Each learning goal is a child of _transOKR, read in child order.
        Assert.Equal(new[] { "- Greet a friend", "- Say goodbye" }, Field<Transform>(guide, "_transOKR").Cast<Transform>().Select(t => t.GetComponent<TMP_Text>().text));
        Assert.Equal(new[] { "https://api.lessons-app.example/files/blank.mp4" }, Opened(guide.OnClickWatchVideo));
    }

    [Fact]
    public void TheAccountScreenShowsTheVersionAndOpensTheReportAndTermsLinks()
    {
        var account = SignIn();
        SceneManager.LoadScene("School_Account");
        Player.Run(0.2f);
        var screen = Find<HomeAccountSchool>();
        Assert.Equal(Application.version, Text(screen, "_txtNameVersion"));
        Assert.Equal(new[] { $"https://app.kidslearning.example/weeklyReportSchool.html?profileid={account.ProfileId}&lessonid=0&lang=vi",
            "https://kidsclass.example/chinh-sach-dieu-khoan-dich-vu-ixtanix/" }, Opened(() => { screen.OnClickReport(); screen.OnClickTerm(); }));
        // Log-out only shows the confirm panel; the account is still signed in afterwards.
        screen.OnClickLogOut();
        Assert.True(Shown(screen, "_panelLogout"));
    }

    [Fact]
    public void TheGradeChooserListsTheClassesOfTheChosenGrade()
    {
        // No sign-in is needed: the grade chooser runs on the account scene from the first scene
        // alone.
        LoadFirstScene();
        SceneManager.LoadScene("School_Account");
        Player.Run(0.2f);
        var chooser = Find<HomeChooseTypeSchool>();
        TMP_Dropdown grade = Field<TMP_Dropdown>(chooser, "_dropdownGrade"), classes = Field<TMP_Dropdown>(chooser, "_dropdownClass");
        Assert.Equal(new[] { "Grade 1", "Grade 2", "Grade 3" }, grade.options.Select(o => o.text));
        Assert.Equal(new[] { "1A", "1B" }, classes.options.Select(o => o.text));
        // Setting the value raises the dropdown's change event, which moves to Grade 2 and resets
        // the class to its first entry, 2A.
        grade.value = 1;
        Assert.Equal(("Grade 2", "2A"), (chooser._currentGrade, chooser._currentClass));
        Assert.Equal(new[] { "2A", "2B" }, classes.options.Select(o => o.text));

        classes.Show();
        // The dropdown list items are created by Show and are only ready after a frame.
        Player.Step();
        var items = classes.GetComponentsInChildren<ItemGradeClassSchool>().Where(i => i.gameObject.activeSelf).ToArray();
        // The first item shows the highlighted colour, and the second item's text is a translucent
        // grey.
        Assert.Equal(new Color(1f, 200 / 255f, 0f), Field<Image>(items[0], "_img").color);
        Assert.Equal(new Color(77 / 255f, 76 / 255f, 76 / 255f, 150 / 255f), Field<TMP_Text>(items[1], "_txtName").color);
        items[1].GetComponent<Toggle>().isOn = true;
        Assert.Equal("2B", chooser._currentClass);
        chooser.OnSelect();
        Player.Step();
        // OnSelect takes the chooser away one frame later.
        Assert.Null(Find<HomeChooseTypeSchool>());
    }

    [Fact]
    public void APresetGradeAndClassAreShownAndTheFirstGradeCanStillBePicked()
    {
        LoadFirstScene();
        SceneManager.LoadScene("School_Account");
        var chooser = Find<HomeChooseTypeSchool>();
        (chooser._currentGrade, chooser._currentClass) = ("Grade 2", "2B");
        // The preset is set before Player.Run, and the captions then show Grade 2 and 2B.
        Player.Run(0.2f);
        TMP_Dropdown grade = Field<TMP_Dropdown>(chooser, "_dropdownGrade"), classes = Field<TMP_Dropdown>(chooser, "_dropdownClass");
        Assert.Equal(("Grade 2", "2B"), (grade.captionText.text, classes.captionText.text));

        // Going back to the first grade resets the class to 1A and reloads that grade's class
        // list.
        grade.value = 0;
        Assert.Equal(("Grade 1", "1A"), (chooser._currentGrade, chooser._currentClass));
        Assert.Equal(new[] { "1A", "1B" }, classes.options.Select(o => o.text));
    }

    [Fact]
    public void TheBottomMenuSwitchesBetweenTheHomeAndTheAccount()
    {
        SignIn();
        OpenHome();
        Find<MenuBottomControllerSchool>().OnClickSetting();
        // The scene change shows at once, with no waiting, while the tab sprites are only checked
        // after running.
        Assert.Equal("School_Account", Scene);
        Player.Run(0.2f);
        var menu = Find<MenuBottomControllerSchool>();
        Assert.Equal(new[] { "LESSON_off", "SETTING_on" }, menu.menuBottoms.Select(m => m._img.sprite.name));
        menu.OnClickLesson();
        Assert.Equal("School_Home", Scene);
        Player.Run(0.2f);
        Assert.Equal(new[] { "LESSON_on", "SETTING_off" }, Find<MenuBottomControllerSchool>().menuBottoms.Select(m => m._img.sprite.name));
    }

    [Fact]
    public void OfflineTheHomeIsRebuiltFromTheCachedProfileWithItsLevel()
    {
        SignIn();
        OpenHome();
        // Reset and Register start the host again with a clean scene table. With the backend
        // stopped, the home has to be rebuilt from the profile cached during the first run.
        Player.Reset();
        SceneTable.Register();
        StopBackend();
        LoadFirstScene();
        OpenHome();
        Assert.Equal("Level 1", Text(Find<HomeUIManagerSchool>(), "_txtLevel"));
    }

    [Fact]
    public void ALevelListShorterThanTheSlotsFillsItsSlotsHidesTheRestAndTheLoading()
    {
        SignIn();
        OpenHome();
        // The list is fetched first, so removing its third entry leaves two levels for the
        // screen's three slots.
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiGetListLevelSchool(cb)));
        APIRequest.instance.dataHome.data.RemoveAt(2);
        Find<HomeManagerSchool>().OnClickListLevel();
        Until(() => Text(Find<LevelItemSchool>(), "_txtVocab") != "");
        Player.Run(0.2f);
        Assert.Empty(Player.Exceptions);
        // The unused slot is inactive, so All finds only the two filled items.
        Assert.Equal(new[] { "120 words", "150 words" }, All<LevelItemSchool>().Select(l => Text(l, "_txtVocab")));
        Assert.False(Shown(Find<LevelControllerSchool>(), "_loading"));
    }

    [Fact]
    public void WithoutTheServerTheLevelScreenShowsTheNetworkError()
    {
        LoadFirstScene();
        // The backend is stopped before the level scene loads, so its first request fails.
        StopBackend();
        SceneManager.LoadScene("School_Level");
        Until(() => Shown(Find<LevelControllerSchool>(), "_panelNetworkError"));
        Player.Run(0.5f);
        Assert.False(Shown(Find<LevelControllerSchool>(), "_loading"));
    }
}
