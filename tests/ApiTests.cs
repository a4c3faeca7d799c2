using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QuanoLio;
using Server;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>Every APIRequest call, made as the app makes it, against the backend stand-in.</summary>
public class ApiTests : AppTest
{
    /// <summary>
    /// These accessors read live state on every use, so they always reflect the latest sign-in;
    /// UserId is -1 and Token is empty when nothing is stored.
    /// </summary>
    static APIRequest Api => APIRequest.instance;
    static JalnenixKeyProfile Keys => DataManager.Instance.jalnenixKeyProfile;
    static int UserId => PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
    static string Token => PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");

    /// <summary>
    /// Asserts the login callback's code is 1, the value every login in these tests treats as
    /// success, then returns the user id the app stored.
    /// </summary>
    static int SignIn(string user, string password)
    {
        Assert.Equal(1, Await<int>(cb => Api.ApiLoginByUserNameAndPassword(user, password, (code, m, u, e) => cb(code))));
        return UserId;
    }

    /// <summary>Signs in by phone after the OTP check, as OnboardingForgotStepPhone does; a new number makes a new account.</summary>
    static Account SignInByPhone(string phone)
    {
        Assert.True(Await<bool>(cb => Api.ApiGetOTP(phone, (ok, m) => cb(ok))));
        Assert.True(Await<bool>(cb => Api.ApiCheckOTP(phone, Backend.LastOtp(phone), (ok, m) => cb(ok))));
        Assert.True(Await<bool>(cb => Api.ApiLoginByPhoneNumbers(phone, (ok, m) => cb(ok))));
        return Backend.GetAccount(UserId);
    }

    /// <summary>Uploads a part's score of the lesson in jalnenixKeyInt, as IntroGamesController.UpPointByPart sends it.</summary>
    static void UpPoint(int part, params (string step, string content, float point)[] steps)
    {
        // idPart is set on the shared jalnenixKeyInt because its ids are what the upload sends;
        // level, unit and lesson must be set by the caller beforehand.
        var ints = DataManager.Instance.jalnenixKeyInt;
        ints.idPart = part;
        // A step with empty content uploads an empty result map; otherwise it uploads one round
        // keyed "1" carrying the content and point.
        Api.upPoint = new UpPoint { steps = steps.ToDictionary(s => s.step, s => new StepInfo { point = s.point,
            result = s.content == "" ? new Dictionary<string, InfoPerRound>() : new Dictionary<string, InfoPerRound> { ["1"] = new InfoPerRound { content = s.content, point = s.point } } }) };
        // The part score is the mean of the step points, e.g. 100 and 90 send 95. The call is
        // fire-and-forget, so the loop runs until no request is in flight.
        Api.TaskUpPointWhenSkip(PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString(), Token, ints.idLevel.ToString(), ints.idUnit.ToString(),
            ints.idLesson.ToString(), ints.idPart.ToString(), steps.Average(s => s.point).ToString(), Newtonsoft.Json.JsonConvert.SerializeObject(Api.upPoint.steps), UserId.ToString()).Forget();
        Assert.True(Player.RunUntil(() => Player.RequestsInFlight == 0));
    }

    /// <summary>
    /// Builds a ten-digit number, "09" followed by eight digits from 10000000 to 99999998.
    /// </summary>
    static string NewPhone() => "09" + new System.Random().Next(10000000, 99999999);

    /// <summary>The app holds the ids and a live token of this account.</summary>
    static void AssertSignedInAs(Account account)
    {
        // Checks the user id and profile id in PlayerPrefs, the user id on the key profile, and
        // that the server still accepts the stored token.
        Assert.Equal(account.UserId, UserId);
        Assert.Equal(account.ProfileId, PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID));
        Assert.Equal(account.UserId.ToString(), Keys.userId);
        Assert.True(account.HasToken(Token));
    }

    [Fact]
    public void GuestAndEachSignInHoldTheAccountAndTokenTheServerIssued()
    {
        LoadFirstScene();
        // A guest account is created with no credentials; its token is read from the key profile
        // rather than from PlayerPrefs.
        Assert.True(Await<bool>(cb => Api.ApiCreateNewUser(cb)));
        Account guest = Backend.GetAccount(UserId);
        Assert.Equal(guest.ProfileId, PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID));
        Assert.True(guest.HasToken(Keys.token));
        Assert.Equal(0, guest.DaysVip);

        Account demo = Backend.FindAccount("demo"), teacher = Backend.FindAccount("teacher");
        SignIn("demo", "demo1234");
        AssertSignedInAs(demo);
        Assert.Equal(1, Await<int>(cb => Api.ApiLoginByEmailAndPassword("teacher@lessons-app.example", "teach5678", (code, m, u) => cb(code))));
        AssertSignedInAs(teacher);
        // The offline-user login sends the device details APIRequest gathered, for the demo
        // account's own id.
        Assert.True(Await<bool>(cb => Api.ApiLoginOfflineUser("demo", "demo1234", "", "", demo.UserId, Api.deviceID, Api.deviceName,
            Api.deviceModel, Api.ramdevice, Api.screenSize, Api.openGL_ES_Versions, Api.osSystem, (ok, m) => cb(ok))));
        AssertSignedInAs(demo);
        // Signing in with an existing account's phone returns that account instead of creating a
        // new one.
        Assert.Equal(teacher, SignInByPhone(teacher.Phone));
        AssertSignedInAs(teacher);
        // A random address makes the social login create a fresh account on each run.
        string google = "kid" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";
        Assert.Equal(1, Await<int>(cb => Api.SollabexTH_LoginService(google, "", "google-token", (int)UserType.MEMBER_TYPE_USER_NAME, "Kid", "1", (code, m) => cb(code))));
        AssertSignedInAs(Backend.FindAccount(google));
        // Only the current token validates; any other string is rejected.
        Assert.True(Await(Api.TaskValidateToken(UserId, Token)));
        Assert.False(Await(Api.TaskValidateToken(UserId, "stale")));
    }

    [Fact]
    public void ProfileUserInfoAndUpdatesReachTheAccount()
    {
        LoadFirstScene();
        Account account = SignInByPhone(NewPhone());
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        Assert.Equal(account.SchoolStartLevel, Api.profileUser.data.schoolInfo.school_start_level);
        // Loading the profile maps the account's school start level to level id 224 and level
        // number 1 on jalnenixKeyInt.
        Assert.Equal(224, DataManager.Instance.jalnenixKeyInt.idLevel);
        Assert.Equal(1, DataManager.Instance.jalnenixKeyInt.level);

        // The four day counts land, in order, on vipDay, vipDayClass, vipDayMath and vipDayStory,
        // as the next check shows.
        Backend.SetVipDays(account.UserId, 0, 3, 4, 5);
        Assert.True(Await<bool>(cb => Api.ApiUserInfo(UserId.ToString(), cb)));
        Assert.Equal((0, 3, 4, 5), (Keys.vipDay, Keys.vipDayClass, Keys.vipDayMath, Keys.vipDayStory));

        Assert.True(Await<bool>(cb => Api.ApiUpdateProfileInfo("Be Na", "2017-03-04", 1, new byte[] { 1, 2, 3 },
            account.ProfileId, Token, (ok, m) => cb(ok))));
        // Gender is sent as 1 and stored as "1"; the 3 matches the length of the three-byte avatar
        // that was sent.
        Assert.Equal(("Be Na", "2017-03-04", "1", 3), (account.FullName, account.Birthday, account.Gender, account.AvatarBytes));
        Assert.True(Await<bool>(cb => Api.ApiUpdateUserInfo(4, (ok, m) => cb(ok), address: "12 Hang Bai")));
        Assert.Equal("12 Hang Bai", account.Address);
        string phone = NewPhone();
        Assert.True(Await<bool>(cb => Api.ApiUpdateUserPhone(phone, 1, (ok, m, e) => cb(ok))));
        Assert.Equal(phone, account.Phone);
        // Changing the phone keeps the same account, ids and token.
        AssertSignedInAs(account);
    }

    [Fact]
    public void DevicesAreListedAndDeletedAndSettingsKept()
    {
        LoadFirstScene();
        // Logging in as an offline user from another device registers "old-tablet" on the
        // teacher's account before the normal sign-in from this device.
        Assert.True(Await<bool>(cb => Api.ApiLoginOfflineUser("teacher", "teach5678", "", "", 0, "old-tablet", "OldTablet", "Tab",
            "2048", "800x600", "GL", "Android", (ok, m) => cb(ok))));
        Account teacher = Backend.GetAccount(SignIn("teacher", "teach5678"));
        Assert.True(Await<bool>(cb => Api.ApiGetListDevice(cb)));
        Assert.Contains(Api.dataListDevice.data, d => (d.deviceid, d.deviceName) == ("old-tablet", "OldTablet"));
        Assert.True(Await<bool>(cb => Api.ApiDeleteDevice("old-tablet", (ok, m) => cb(ok))));
        // After the delete, only the device this app reports is left on the account.
        Assert.Equal(new[] { Api.deviceID }, teacher.Devices.Select(d => d.DeviceId));

        // The setting round-trips: it is written to the account, then read back into
        // dataGetUserSeting.
        Assert.True(Await<bool>(cb => Api.ApiUpdateUserSetting("h1", "sound", "off", cb)));
        Assert.Equal("off", teacher.Settings["sound"]);
        Assert.True(Await<bool>(cb => Api.ApiGetUserSetting("h1", "sound", cb)));
        Assert.Equal(("sound", "off"), (Api.dataGetUserSeting.data.key, Api.dataGetUserSeting.data.value));
    }

    [Fact]
    public void SchoolContentLoadsLevelsUnitsPartsGamesAndTheirMedia()
    {
        LoadFirstScene();
        SignIn("demo", "demo1234");
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        Assert.True(Await<bool>(cb => Api.ApiGetListLevelSchool(cb)));
        Assert.Equal(new[] { 224, 225, 230 }, Api.dataHome.data.Select(l => l.id));
        Assert.True(Await<bool>(cb => Api.ApiGetListUnitSchool(224, (ok, id) => cb(ok))));
        Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, Api.dataUnit.data.SelectMany(u => u.lessons).Select(l => l.id));
        Assert.True(Await<bool>(cb => Api.ApiGetListPartSchool(1001, cb)));
        Assert.Equal(new[] { 2011, 2012, 2013 }, Api.dataPart.parts.Select(p => p.id));
        // Loading parts marks the last part of the lesson, 2013, as the final one.
        Assert.Contains(LessonAndPartIdentity.partIdentity, p => p.partIdentity == 2013 && p.isPartFinal);
        // The source mode is switched first so that the all-lesson part loader is the path being
        // used.
        DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.CHOOSE_LESSON_FROM_ALL_LESSON;
        Assert.True(Await<bool>(cb => Api.ApiGetListPartSchoolFromAllLesson(1003, cb)));
        Assert.Contains(LessonAndPartIdentity.partIdentity, p => p.partIdentity == 2033 && p.isPartFinal);

        Assert.True(Await(Api.TaskGetListGame(2012)));
        Assert.Equal(new[] { 3002, 3003 }, DataManager.Instance.lessonData.data.games.Select(g => g.id));
        // The game list the call keeps is the same object the DataManager lesson data holds, not a
        // copy.
        Assert.Same(Api.dataListGame, DataManager.Instance.lessonData.data);
        var game = Await<(bool ok, int id, string url)>(cb => Api.ApiGetGameInfo(3001, (ok, id, url) => cb((ok, id, url))));
        Assert.Equal((true, 3001, "https://api.lessons-app.example/files/blank.mp4"), game);
        // Game info is also stored in dicData, keyed by the game id as a string.
        Assert.Equal("7.0", Api.dicData["3001"].platform_code);

        Assert.True(Await(Api.TaskGetSchoolPartStikerBg(2011)));
        Assert.Equal("Hi, I'm Mai.", Api.getRoundSubEn(3005, 2));
        // This tutorial call is a UniTask that answers through a callback, so it runs through
        // Answer and Forget rather than Await.
        Assert.True(Answer<bool>(cb => Api.TaskGetTutorialSchool(1002, cb).Forget()));
        Assert.Equal("My name is...", Api.dataTutorialSchool.data.name);
        Assert.True(Await<bool>(cb => Api.ApiGetStickerTopic(cb)));
        Assert.Equal(new[] { "Animals", "Family" }, Api.dataListStickerTopic.Select(t => t.name));
    }

    [Fact]
    public void EnglishClassAndMathVariantsLoadTheirContent()
    {
        LoadFirstScene();
        SignIn("demo", "demo1234");
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        Assert.True(Await<bool>(cb => Api.ApiGetListLevel(cb)));
        Assert.Equal(new[] { 24, 25, 30, 53, 57 }, Api.dataHome.data.Select(l => l.id));
        // Result fields are nulled before the next loader so the check shows that this loader
        // filled them; the same holds for later nulling.
        Api.dataHome = null;
        Assert.True(Await<bool>(cb => Api.ApiGetListLevelClass(cb)));
        Assert.Equal(5, Api.dataHome.data.Count);
        Assert.True(Await(Api.ApiGetWeeklyClass()));
        Assert.True(Await(Api.ApiGetWeeklyClassByIndex()));
        // Null-conditionals let a missing weekly result fail the comparison instead of throwing.
        Assert.Equal((24, 24, 1), (Api.currentLevelAndWeek.data?.currentLevel, Api.weekIndexByLevel?.data.levelId, Api.weekIndexByLevel?.data.weekIndex));
        Assert.Equal(1, Api.GetCurrentLevelClassInfomation());

        Assert.True(Await<bool>(cb => Api.ApiGetListUnitClass(24, (ok, id) => cb(ok))));
        Assert.Equal(new[] { 1101 }, Api.dataUnit.data.SelectMany(u => u.lessons).Select(l => l.id));
        Api.dataUnit = null;
        Assert.True(Await<bool>(cb => Api.ApiGetListUnitAndLesson(24, (ok, id) => cb(ok))));
        Assert.Equal(new[] { 1101 }, Api.dataUnit.data.SelectMany(u => u.lessons).Select(l => l.id));
        Assert.True(Await<bool>(cb => Api.ApiGetListPart(1101, cb)));
        Assert.Equal(new[] { 2111, 2112 }, Api.dataPart.parts.Select(p => p.id));
        Api.dataPart = null;
        Assert.True(Await<bool>(cb => Api.ApiGetListPartClass(1101, cb)));
        Assert.Equal(new[] { 2111, 2112 }, Api.dataPart.parts.Select(p => p.id));
        // This loader's callback hands back the id first and the flag second.
        Assert.Equal((1101, true), Await<(int, bool)>(cb => Api.ApiGetListPartNgam(1101, (id, ok) => cb((id, ok)))));
        Assert.Equal(new[] { 2111, 2112 }, LessonAndPartIdentity.partIdentityNgam.Select(p => p.partIdentity));
        Assert.True(Await(Api.TaskGetListGameNgam(2112)));
        Assert.Equal(new[] { 3007 }, DataManager.Instance.lessonDataNgam.data.games.Select(g => g.id));
        Assert.True(Await<bool>(cb => Api.ApiTeacherCommentReport(cb)));
        Assert.Equal("Well done! Keep practising every day.", Api.teacherComment.data.comment);

        Assert.True(Await<bool>(cb => Api.ApiGetListLevel_MATH("2", cb)));
        Assert.Equal(new[] { 31, 34 }, Api.dataLevelMath.data.Select(l => l.id));
        Assert.True(Await<bool>(cb => Api.ApiGetListUnitAndLesson_MATH("31", "0", "0", Api.platform, Api.deviceID, UserId.ToString(), (ok, id) => cb(ok))));
        Assert.Equal(31, Api.dataUnitMath.data[0].info.levelId);
        Api.dataPart = null;
        Assert.True(Await<bool>(cb => Api.ApiGetListPart_MATH(1101, "0", "0", Api.platform, Api.deviceID, UserId.ToString(), cb)));
        Assert.Equal(2, Api.dataPart.parts.Count);

        // Offline, the maths unit list answers false once.
        var answers = new List<bool>();
        // Reachability is set to none only for this block; the finally restores it so later calls
        // are online.
        Player.InternetReachability = NetworkReachability.NotReachable;
        try
        {
            // Each answer is collected, so the check below proves exactly one callback, and that
            // it was false.
            Api.StartCoroutine(Api.ApiGetListUnitAndLesson_MATH("31", "0", "0", Api.platform, Api.deviceID, UserId.ToString(), (ok, id) => answers.Add(ok)));
            Player.Run(0.2f);
            Assert.True(Player.RunUntil(() => Player.RequestsInFlight == 0));
        }
        finally { Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        Assert.Equal(new[] { false }, answers);
    }

    [Fact]
    public void EachLearnersMathReportIsBuiltFromTheirOwnScores()
    {
        LoadFirstScene();
        var ints = DataManager.Instance.jalnenixKeyInt;
        (ints.idLevel, ints.idUnit, ints.idLesson) = (24, 201, 1101);
        // Each report comes from a fresh guest, so earlier uploads never mix into the next one. A
        // null word skips the upload, and the point is ten per letter: "cat" gives 30 and "horse"
        // gives 50.
        string Report(string word)
        {
            Assert.True(Await<bool>(cb => Api.ApiCreateNewUser(cb)));
            if (word != null) UpPoint(2112, ("3004", word, word.Length * 10f));
            Assert.True(Answer<bool>(cb => Api.TaskGetMathReport("1101", PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID).ToString(), cb).Forget()));
            // Each speak entry is joined as "content point"; no uploaded speak gives an empty
            // string.
            var speaks = JObject.Parse(DataManager.Instance.reportMath.json)["data"]["speaks"];
            return string.Join(",", speaks.Select(s => s["content"] + " " + s["point"]));
        }
        Assert.Equal("cat 30", Report("cat"));
        Assert.Equal("horse 50", Report("horse"));
        Assert.Equal("", Report(null));
    }

    [Fact]
    public void ConfigNotificationsPopupsAndWordsAreKeptWhereTheAppReadsThem()
    {
        LoadFirstScene();
        SignIn("demo", "demo1234");
        Assert.True(Await(Api.TaskGetConfig(Api.deviceID, "0", "0", Api.platform)));
        // The config keys arrive in the order the server lists them, and the event check below
        // reads its flag from them.
        Assert.Equal(new[] { "BABICLASS_IS_ON_EVENT_TET2025", "BABICLASS_DAYS_NOTI_TET_2025", "BABICLASS_RANGE_VERIFY_AGE_FREE_USER_MATH_NEW" }, Api.dataConfig.data.configs.Select(c => c.key));
        Assert.False(Api.IsShowLiXiTetEvent());
        Assert.True(Await(Api.TaskGetNotification()));
        Assert.Contains("Welcome!", PlayerPrefs.GetString(DataNotification.KEY_NOTIFICATION));
        Assert.True(Await(Api.TaskGetPopupMKT()));
        Assert.Contains("New lessons", PlayerPrefs.GetString(DataMKT.KEY_MKT_POPUP));
        // The popup key is cleared so the class popup call must write it again.
        PlayerPrefs.DeleteKey(DataMKT.KEY_MKT_POPUP);
        Assert.True(Await(Api.TaskGetPopupMKTLorrorixClass()));
        Assert.Contains("New lessons", PlayerPrefs.GetString(DataMKT.KEY_MKT_POPUP));
        // This word lookup has no callback, so it is run to its end and its result read
        // afterwards.
        Await(Api.ApiGetTuDongAm("hello,zebra"));
        Assert.Equal(new[] { ("hello", true), ("zebra", false) }, Api.jsonTuDongAm.tuDongAmIspeak.Select(w => (w.Key, w.Value.value)));
        // The demo account reports no B2B code in use.
        Assert.False(Await(Api.ApiCheckUsingCodeB2B(UserId.ToString())));
        Assert.True(Await(Api.ApiGetDataMHBL()));
    }

    [Fact]
    public void ScoresAndEnergyVoteShowInTheProfileAndLessonReport()
    {
        LoadFirstScene();
        Assert.True(Await<bool>(cb => Api.ApiCreateNewUser(cb)));
        Account guest = Backend.GetAccount(UserId);
        var results = new Dictionary<int, (string step, string content, float point)[]>
        {
            // Step 3001 has no content, so its upload carries an empty result map.
            [2011] = new[] { ("3001", "", 100f), ("3005", "Hello, I'm Nam.", 90f) },
            [2012] = new[] { ("3002", "cat", 70f), ("3003", "dog", 60f) },
            [2013] = new[] { ("3004", "hello", 50f) },
        };
        // These are the ids UpPoint sends for every part below.
        var ints = DataManager.Instance.jalnenixKeyInt;
        (ints.idLevel, ints.idUnit, ints.idLesson) = (224, 101, 1001);
        foreach (var part in results) UpPoint(part.Key, part.Value);
        Assert.Equal(new[] { 2011, 2012, 2013 }, guest.PartScores.Keys.OrderBy(k => k));
        Assert.True(Answer<bool>(cb => Api.TaskUpdateEnergyVote("1001", "4", cb).Forget()));

        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        ProfileLevelInfoSchool level = Api.profileUser.data.levelInfosSchool["224"];
        Assert.Equal(new[] { "1001" }, level.lessonFinished);
        // Part points are the uploaded means: 2011 gets (100+90)/2 = 95, 2012 gets (70+60)/2 = 65,
        // and 2013 gets 50.
        Assert.Equal(50f, level.partPoints["2013"]);
        // The lesson point 70 equals the mean of the three part points, (95+65+50)/3.
        Assert.Equal(70f, level.lessonPoints["1001"]);
        Assert.Equal(1001, Api.profileUser.data.schoolLastLog.lessonid);

        Assert.True(Await<bool>(cb => Api.ApiLessonReport("1001", cb)));
        LessonReportData report = Api.lessonReport.data;
        // The energy vote of "4" appears as energy 4. The upload holds three one-word contents
        // (cat, dog, hello) and one sentence, matching totalWord 3 and totalSentence 1. Video 1
        // matches the one step uploaded with no content.
        Assert.Equal((4, 1, 3, 1), (report.energy, report.video, report.totalWord, report.totalSentence));
        Assert.Equal(("hello", 50f), (report.speaks.Single().content, report.speaks.Single().point));
        Assert.Equal(new[] { "Hello, I'm Nam.", "cat" }, report.reads.Select(r => r.content));
        Assert.Equal("dog", report.listens.Single().content);
    }

    [Fact]
    public void EachLogAndTrackingCallIsRecordedOnTheServer()
    {
        LoadFirstScene();
        Account demo = Backend.GetAccount(SignIn("demo", "demo1234"));
        string user = demo.UserId.ToString();
        // The backend log outlives tests, so only entries added after this count are checked.
        int before = Backend.Log.Count;
        Await(Api.ApiSaveLogReport(user, Api.deviceID, "1001"));
        Await(Api.ApiSaveLogReport(user, Api.deviceID, "1001", "2011", "3001", "5"));
        Await(Api.ApiSaveLogReport(user, Api.deviceID, "1001", "2011", "3001", "12", "6"));
        Await(Api.ApiSaveLogDownloadError(user, Api.deviceID, "/files/x.png", "404"));
        Await(Api.ApiSaveLogMicroPhonePermission());
        Assert.True(Await<bool>(cb => Api.ApiSaveTrackingJalnenix(new Dictionary<string, string> { ["event"] = "open_lesson" }, cb)));
        Await(Api.ApiMarkReadNotify("1", user, "Welcome!"));
        Assert.True(Await(Api.ApiSaveTypeUser(user, "parent", "school")));

        var log = Backend.Log.Skip(before).ToList();
        // Returns null when a log entry lacks the key.
        string Value(int i, string key) => log[i].Values.TryGetValue(key, out string v) ? v : null;
        // The download-error and microphone calls go to the same report path as the three report
        // calls.
        Assert.Equal(new[] { "save_log_report", "save_log_report", "save_log_report", "save_log_report", "save_log_report", "save_tracking",
            "mark_read_notify", "save_type_user" }, log.Select(l => l.Path.Substring("/api/".Length)));
        Assert.Equal(new[] { "1001", "1001", "1001", null, null }, Enumerable.Range(0, 5).Select(i => Value(i, "lessonid")));
        // Each value is the action the server recorded: none for the bare report, "5" and "6" as
        // passed, then "16" for the download error and "17" for the microphone permission.
        Assert.Equal(new[] { null, "5", "6", "16", "17" }, Enumerable.Range(0, 5).Select(i => Value(i, "action")));
        Assert.Equal(("12", "/files/x.png", user), (Value(2, "timer"), Value(3, "file_path"), Value(4, "userid")));
        // Tracking adds the signed-in profile id to the event fields.
        Assert.Equal(("open_lesson", demo.ProfileId.ToString()), (Value(5, "event"), Value(5, "profileid")));
        Assert.Contains("1", demo.ReadNotifications);
        Assert.Equal(("parent", "school"), (demo.TypeUser, demo.TypeGate));
    }

    [Fact]
    public void TheProfileFallsBackToItsCacheWhenTheServerIsDown()
    {
        LoadFirstScene();
        Account account = SignInByPhone(NewPhone());
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        // A successful profile load caches its JSON under this key.
        string cached = PlayerPrefs.GetString(DEFINESchool.JSON_PROFILE_OFFLINE);
        Assert.Contains("\"school_start_level\":224", cached);
        StopBackend();
        // The in-memory profile is dropped so the next load can only come from the cache.
        Api.profileUser = null;
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        Assert.Equal(224, Api.profileUser.data.schoolInfo.school_start_level);
        // With no cache and no server, the profile load answers false.
        PlayerPrefs.DeleteKey(DEFINESchool.JSON_PROFILE_OFFLINE);
        Assert.False(Await<bool>(cb => Api.ApiProfileUser(cb)));
        // The config request answers true when the server can't be reached.
        Assert.True(Await(Api.TaskGetConfig(Api.deviceID, "0", "0", Api.platform)));
    }

    [Fact]
    public void SchoolLevelsUnitsAndPartsFallBackToTheirOfflineCaches()
    {
        LoadFirstScene();
        SignIn("demo", "demo1234");
        Assert.True(Await<bool>(cb => Api.ApiProfileUser(cb)));
        StopBackend();
        // Only the profile is cached at this point, so with the server down the level list fails.
        Assert.False(Await<bool>(cb => Api.ApiGetListLevelSchool(cb)));
        _ = Backend;
        // Online loads of the levels, unit 224 and part 1002 fill their offline caches.
        Assert.True(Await<bool>(cb => Api.ApiGetListLevelSchool(cb)));
        Assert.True(Await<bool>(cb => Api.ApiGetListUnitSchool(224, (ok, id) => cb(ok))));
        Assert.True(Await<bool>(cb => Api.ApiGetListPartSchool(1002, cb)));
        StopBackend();
        (Api.dataHome, Api.dataUnit, Api.dataPart) = (null, null, null);
        Assert.True(Await<bool>(cb => Api.ApiGetListLevelSchool(cb)));
        Assert.Equal(new[] { 224, 225, 230 }, Api.dataHome.data.Select(l => l.id));
        Assert.True(Await<bool>(cb => Api.ApiGetListUnitSchool(224, (ok, id) => cb(ok))));
        Assert.Equal(2, Api.dataUnit.data.Count);
        Assert.True(Await<bool>(cb => Api.ApiGetListPartSchool(1002, cb)));
        Assert.Equal(new[] { 2021, 2022, 2023 }, Api.dataPart.parts.Select(p => p.id));
    }
}
