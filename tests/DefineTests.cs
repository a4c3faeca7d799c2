/*
 * Checks the static helpers of Define and DEFINESchool and the singletons the first scene creates,
 * on the AppTest host. Tests that need server objects call LoadFirstScene so APIRequest.instance
 * and DataManager.Instance exist. They then set fields such as dataHome or profileUser before
 * calling the helpers that read them. The link test captures Console output, where the host writes
 * opened URLs, and restores the writer and language in a finally block so later tests start from
 * the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxtaNix;
using Lean.Localization;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

public class DefineTests : AppTest
{
    [Fact]
    public void FirstSceneCreatesTheCoreOnceAndKeepsItAcrossScenes()
    {
        LoadFirstScene();
        var api = APIRequest.instance;
        var data = DataManager.Instance;
        Assert.NotNull(api);
        Assert.NotNull(data);
        Assert.NotNull(QuanoLio.EventDispatcher.Instance);

        // Switching to the home scene must keep the very same APIRequest and DataManager objects,
        // so state set in the first scene survives.
        DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        Assert.Equal("School_Home", SceneManager.GetActiveScene().name);
        Assert.Same(api, APIRequest.instance);
        Assert.True(data == DataManager.Instance);

        // Reloading the first scene must not add a second copy: FindObjectsOfType counts live
        // objects, so a duplicate beside the original fails Single.
        LoadFirstScene();
        Assert.Same(api, APIRequest.instance);
        Assert.Single(Object.FindObjectsOfType<APIRequest>());
        Assert.Single(Object.FindObjectsOfType<DataManager>());
    }

    [Fact]
    public void InputChecksAcceptAndRefuseAsTheFormsNeed()
    {
        // Phone numbers pass with ten digits starting with 0 or nine digits without it; one digit
        // fewer fails in both forms.
        Assert.True(DEFINE.ValidateInputPhoneNumbers("0912345678"));
        Assert.False(DEFINE.ValidateInputPhoneNumbers("091234567"));
        Assert.True(DEFINE.ValidateInputPhoneNumbers("912345678"));
        Assert.False(DEFINE.ValidateInputPhoneNumbers("91234567"));
        Assert.True(DEFINE.ValidateInputOTP("1234"));
        Assert.False(DEFINE.ValidateInputOTP("123"));
        // A code with surrounding spaces is accepted, while whitespace only or punctuation only is
        // refused.
        Assert.True(DEFINE.ValidateInputCode(" AB12 "));
        Assert.False(DEFINE.ValidateInputCode("  "));
        Assert.False(DEFINE.ValidateInputCode("!!"));
        Assert.True(DEFINE.ValidateInputText("Lan"));
        Assert.False(DEFINE.ValidateInputText(" "));
        Assert.True(DEFINESchool.CheckValidInputUsername("demo_1"));
        Assert.False(DEFINESchool.CheckValidInputUsername("##"));
        Assert.True(DEFINESchool.CheckValidInputEmail("a.b@mail.com"));
        Assert.False(DEFINESchool.CheckValidInputEmail("a.b@mail"));
    }

    [Fact]
    public void LevelMapsPreferTheLoadedLevelsThenTheFixedIds()
    {
        LoadFirstScene();
        // With no dataHome loaded the fixed tables answer: id 30 is level 3 and level 5 is id 57.
        // An unknown id gives 0 from the general map but 1 from the math map.
        Assert.Equal(3, Define.getLevelByLevelId(30));
        Assert.Equal(57, Define.GetLevelIdByLevel(5));
        Assert.Equal(0, Define.getLevelByLevelId(99));
        Assert.Equal(4, Define.getLevelByLevelIdMath(61));
        Assert.Equal(1, Define.getLevelByLevelIdMath(99));
        // The school map is separate: id 225 is level 2, level 3 is id 230, and level 4 has no id,
        // giving 0.
        Assert.Equal(2, DEFINESchool.getLevelByLevelId(225));
        Assert.Equal(230, DEFINESchool.GetLevelIdByLevel(3));
        Assert.Equal(0, DEFINESchool.GetLevelIdByLevel(4));

        // Once dataHome lists id 77 as level 2, both directions use it, while level 1, absent from
        // that list, falls back to the fixed id 24.
        APIRequest.instance.dataHome = new DataHome { data = new List<Level> { new Level { id = 77, levelId = 2 } } };
        Assert.Equal(2, Define.getLevelByLevelId(77));
        Assert.Equal(77, Define.GetLevelIdByLevel(2));
        Assert.Equal(24, Define.GetLevelIdByLevel(1));
    }

    [Fact]
    public void TheNewestLevelWithoutProfileDataOrLevelInfosIsTheFirstLevel()
    {
        LoadFirstScene();
        APIRequest.instance.profileUser = new ProfileUser();
        // With no profile data and no level infos the newest level is 224, the same value an
        // explicit school start level of 224 yields.
        Assert.Equal(224, DEFINESchool.getLevelIdNewAvailable());
        APIRequest.instance.profileUser.data = new ProfileUserData { schoolInfo = new ProfileSchoolInfo { school_start_level = 224 } };
        Assert.Equal(224, DEFINESchool.getLevelIdNewAvailable());
    }

    [Fact]
    public void StarsWordsAndTimes()
    {
        // The cases mark the star bands: 0 points gives 0 stars, 1 to 30 give 1, 31 to 79 give 2,
        // and 80 gives 3.
        Assert.Equal(new[] { 0, 1, 1, 2, 2, 3 }, Array.ConvertAll(new[] { 0, 1, 30, 31, 79, 80 }, Define.getStarByPoint));
        Assert.Equal(760, Define.getWordByLevel(3));
        // The millisecond timestamp is built from UTC fields and must come back with those same
        // fields.
        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), Define.ConvertTimeStampToDateTime(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero).ToUnixTimeMilliseconds()));
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), Define.ConvertStringtoDateTime("2024-05-06 07:08:09"));
        // A string that cannot be parsed yields roughly the current local time, checked to within
        // one minute.
        Assert.True((DateTime.Now - Define.ConvertStringtoDateTime("not a date")).Duration() < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void LanguageAndPlatformChecksFollowTheSettings()
    {
        LeanLocalization.CurrentLanguage = "English";
        Assert.True(Define.isEnglishVersion());
        Assert.False(Define.isVietNamVersion());
        LeanLocalization.CurrentLanguage = "Vietnamese";
        Assert.True(Define.isVietNamVersion());
        // Under the test host none of the platform checks is true, yet GetPlatform reports pc.
        Assert.False(Define.isPC() || Define.isAndroid() || Define.isiOS() || Define.isEditor());
        Assert.Equal("pc", Define.GetPlatform());
        Player.InternetReachability = NetworkReachability.NotReachable;
        Assert.True(Define.isNetworkError() && DEFINESchool.isNetworkDisconnected());
        Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.False(Define.isNetworkError());
    }

    [Fact]
    public void LinksAreOpenedInTheLanguageOfTheApp()
    {
        // Console output goes to a buffer because the host writes each opened link there as an
        // OpenURL line.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            LeanLocalization.CurrentLanguage = "Vietnamese";
            Define.PhoneCall();
            Define.ClickTerm();
            DEFINESchool.PhoneCall();
            LeanLocalization.CurrentLanguage = "English";
            Define.PhoneCall();
            Define.ClickTerm();
        }
        finally
        {
            Console.SetOut(console);
            LeanLocalization.CurrentLanguage = "Vietnamese";
        }
        // Five calls give four lines because DEFINESchool.PhoneCall writes nothing here. The order
        // is Vietnamese phone link, Vietnamese terms, English phone link, English terms.
        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4, lines.Length);
        Assert.Equal("OpenURL tel:+84000000000", lines[0]);
        Assert.Equal("OpenURL https://kidsclass.example/chinh-sach-dieu-khoan-dich-vu-ixtanix/", lines[1]);
        Assert.Equal("OpenURL tel:+10000000000", lines[2]);
        Assert.StartsWith("OpenURL https://kidsclass.example/term-of-use", lines[3]);
    }

    [Fact]
    public void ImagesAreDownloadedOnceThenReadFromTheCache()
    {
        LoadFirstScene();
        var image = Player.Spawn<Image>("thumb");
        // The cached file is deleted first so the first load has to download it.
        string path = Path.Combine(DEFINESchool.PATH_LOCAL, "1", "1001.png");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (File.Exists(path)) File.Delete(path);

        // A relative path is fetched from the backend, and the cached copy must match the served
        // file byte for byte.
        DEFINESchool.LoadImage("/files/blank.png", image, path);
        Assert.True(Player.RunUntil(() => image.sprite != null, 5));
        Assert.Equal(File.ReadAllBytes(Path.Combine(Server.BackendServer.DefaultDataFolder, "files", "blank.png")), File.ReadAllBytes(path));

        image.sprite = null;
        // With the cached file present, even a URL the server lacks sets the sprite before any
        // frame runs, so the cache is read before a request is made.
        DEFINESchool.LoadImage("https://api.lessons-app.example/files/missing.png", image, path);
        Assert.NotNull(image.sprite);

        var obj = Player.Spawn<Image>("lesson");
        // Define.LoadImage caches under persistentDataPath followed by the URL's own path.
        Define.LoadImage("/files/blank.png", obj.gameObject);
        Assert.True(Player.RunUntil(() => obj.sprite != null, 5));
        Assert.True(File.Exists(Application.persistentDataPath + "/files/blank.png"));
    }
}
