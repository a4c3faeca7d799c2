/*
 * Runs the lesson download panel and DataGameMapper against the test backend. It checks progress
 * text, panel views, per-part statuses, counters and files under DataPath. OpenLesson must come
 * first in each test. It clears the static part list and resource pool, cancels earlier downloads,
 * zeroes the DEFINESchool counters and error flag, selects lesson 1001 and loads its parts.
 * ShowPanel or Mapper then start the work, and tests step the player until a panel child view
 * turns active or a callback is recorded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuanoLio;
using TMPro;
using UnityEngine;
using UnityHost;
using Xunit;

/// <summary>The lesson download panel and DataGameMapper, the per-part downloader behind it and behind the game scene.</summary>
public class DownloadTests : AppTest
{
    static APIRequest Api => APIRequest.instance;

    /// <summary>Lesson 1001 (parts 2011-2013) is the one chosen, as after a tap in the lesson list.</summary>
    static void OpenLesson()
    {
        LoadFirstScene();
        LessonAndPartIdentity.partIdentity.Clear();
        GameDataPool.resources.Clear();
        // As the last test shows, this call cancels downloads still running, such as any left by
        // an earlier test.
        DataGameMapper.UseCancellationTokenSource();
        DEFINESchool._totalPartLoaded = DEFINESchool._totalPartNeedDownload = DEFINESchool.TOTAL_FILE_DOWNLOADED = DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
        DEFINESchool.isDownloadError = false;
        // The lesson is chosen in two places, the home lesson object and the key ints, and both
        // are set.
        DataManager.Instance._homeLessonCurrentSchool = new LessonInfoSchool { _id = 1001 };
        DataManager.Instance.jalnenixKeyInt.idLesson = 1001;
        // Await returns the callback's result, so the part list is loaded before any download
        // starts.
        Assert.True(Await<bool>(cb => Api.ApiGetListPartSchool(1001, cb)));
    }

    /// <summary>The school screen shows its download panel; its start button is pressed once the games are listed.</summary>
    static GameObject ShowPanel(bool start = true)
    {
        bool listed = false;
        // The panel raises CAN_DOWNLOAD once the games are listed, and waiting for it keeps a
        // start from coming too early. start false lets a test look at the panel before pressing.
        EventDispatcher.Instance.RegisterListener(EventID.CAN_DOWNLOAD, param => listed = true);
        GameObject panel = SceneTable.DownloadPanel(null);
        panel.SetActive(true);
        Assert.True(Player.RunUntil(() => listed));
        if (start) panel.GetComponent<PanelDownloadController>().OnStartDownload();
        return panel;
    }

    static bool Shows(GameObject panel, string view) => panel.transform.Find(view).gameObject.activeSelf;

    static string Path(params string[] parts) => System.IO.Path.Combine(parts);

    static (DataGameMapper mapper, List<string> calls) Mapper(int partId)
    {
        var calls = new List<string>();
        var mapper = new DataGameMapper();
        // Registering itself makes the mapper visible to IsInstanceExists while it runs. Success
        // is recorded with content and part id, and an error with the failing file.
        mapper.AddInstance(mapper);
        mapper.RegisterDownloadSuccess((content, code, error) => calls.Add("success " + content + " " + code));
        mapper.RegisterDownloadError((content, code, error) => calls.Add("error " + content));
        // Forget runs the download without awaiting it, so results arrive only through the
        // callbacks while the player is stepped.
        mapper.StartNewData(partId).Forget();
        return (mapper, calls);
    }

    public override void Dispose()
    {
        // Several tests drop the network, so restoring it here keeps later tests online.
        Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        base.Dispose();
    }

    [Fact]
    public void ThePanelListsEveryPartsGamesThenDownloadsTheLessonWithProgressAndMarksItDownloaded()
    {
        OpenLesson();
        // A folder of another lesson exists beforehand and is gone after success, so downloading a
        // lesson removes other lessons' audio.
        Directory.CreateDirectory(Path(DataPath, "AudioClip", "1002"));
        GameObject panel = ShowPanel(start: false);
        var controller = panel.GetComponent<PanelDownloadController>();
        var text = panel.transform.Find("_txtProgress").GetComponent<TMP_Text>();
        // Before the start the text reads Loading 0%; during the download it reads LOADING with a
        // percentage.
        Assert.Equal("Loading 0%", text.text);
        controller.OnStartDownload();
        Assert.True(Shows(panel, "_objNormal_2"));

        var seen = new HashSet<string>();
        // The text is sampled while stepping until the success view shows, and at least one
        // partial percentage must have appeared.
        Assert.True(Player.RunUntil(() => { seen.Add(text.text); return Shows(panel, "_objSuccess"); }));
        Assert.Contains(seen, t => t.StartsWith("LOADING ") && t != "LOADING 0%" && t != "LOADING 100%");
        Assert.All(seen, t => Assert.Matches(@"^(Loading|LOADING) \d+%$", t));
        Assert.True(LessonAndPartIdentity.partIdentity.All(p => p.statusDoneResources));
        Assert.True(DEFINESchool._hasDownloadLesson(1001));
        Assert.False(Directory.Exists(Path(DataPath, "AudioClip", "1002")));
    }

    [Fact]
    public void AStartBeforeEveryPartIsListedIsIgnoredAndAPartThatFailsShowsFailed()
    {
        OpenLesson();
        // Part 9999 is unknown to the server, and after one step the games are not listed yet. The
        // early start is ignored, and the first normal view stays.
        LessonAndPartIdentity.partIdentity.Add(new PartResourcesStatus { partIdentity = 9999 });
        GameObject panel = SceneTable.DownloadPanel(null);
        var controller = panel.GetComponent<PanelDownloadController>();
        panel.SetActive(true);
        Player.Step();
        controller.OnStartDownload();
        Assert.True(Shows(panel, "_objNormal_1"));
        Assert.True(Player.RunUntil(() => Shows(panel, "_objFailed")));
        // Once the panel has failed, start no longer changes the view.
        controller.OnStartDownload();
        Assert.False(Shows(panel, "_objNormal_2"));
    }

    [Fact]
    public void ANetworkDropShowsFailedAndRetryDeletesTheFilesAndDownloadsAgain()
    {
        OpenLesson();
        GameObject panel = ShowPanel();
        // At least one file is saved before the network drops. A single step then shows failed,
        // and a counter that stays put over a second shows the downloads stopped.
        Assert.True(Player.RunUntil(() => DEFINESchool.TOTAL_FILE_DOWNLOADED > 0));
        Player.InternetReachability = NetworkReachability.NotReachable;
        Player.Step();
        Assert.True(Shows(panel, "_objFailed"));
        int downloaded = DEFINESchool.TOTAL_FILE_DOWNLOADED;
        Player.Run(1f);
        Assert.Equal(downloaded, DEFINESchool.TOTAL_FILE_DOWNLOADED);

        Player.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // OnRetry must delete a stale file in the lesson's folder before any frame runs.
        string old = Path(DataPath, "GameData", "1001", "old.png");
        Directory.CreateDirectory(Path(DataPath, "GameData", "1001"));
        File.WriteAllText(old, "");
        panel.GetComponent<PanelDownloadController>().OnRetry();
        Assert.False(File.Exists(old));
        Assert.True(Player.RunUntil(() => Shows(panel, "_objSuccess")));
        Assert.True(File.Exists(Path(DataPath, "GameData", "1001", "3002_step1_0.png")));
    }

    [Fact]
    public void ARetryThatFailsAgainShowsFailedAgain()
    {
        OpenLesson();
        GameObject panel = ShowPanel();
        // With the backend stopped, requests fail. Retry switches to the second normal view at
        // once and falls back to failed within five seconds.
        StopBackend();
        Assert.True(Player.RunUntil(() => Shows(panel, "_objFailed")));
        panel.GetComponent<PanelDownloadController>().OnRetry();
        Assert.True(Shows(panel, "_objNormal_2"));
        Assert.True(Player.RunUntil(() => Shows(panel, "_objFailed"), 5));
    }

    [Fact]
    public void CloseCancelsTheDownloadAndHidesThePanel()
    {
        OpenLesson();
        GameObject panel = ShowPanel();
        Assert.True(Player.RunUntil(() => DEFINESchool.TOTAL_FILE_DOWNLOADED > 0));
        // Closing hides the panel at once and stops the counter, and the lesson is not marked
        // downloaded.
        panel.GetComponent<PanelDownloadController>().OnClose();
        Assert.False(panel.activeSelf);
        int downloaded = DEFINESchool.TOTAL_FILE_DOWNLOADED;
        Player.Run(1f);
        Assert.Equal(downloaded, DEFINESchool.TOTAL_FILE_DOWNLOADED);
        Assert.False(DEFINESchool._hasDownloadLesson(1001));
    }

    [Fact]
    public void AMapperFillsEachStepsDataAndMediaAndKeepsTheFiles()
    {
        OpenLesson();
        // Two mappers run side by side, and each fires one callback.
        var warmUp = Mapper(2011);
        var practice = Mapper(2012);
        // While running, the practice mapper is found under its part, content code, index 0 and
        // the easy type. After success it is gone.
        Assert.True(DataGameMapper.IsInstanceExists(2012, "PRACTICE", "0", DataInfo.TYPE_L1_EASY));
        Assert.True(Player.RunUntil(() => warmUp.calls.Count + practice.calls.Count == 2));
        Assert.Equal(new[] { "success PRACTICE 2012" }, practice.calls);
        Assert.False(DataGameMapper.IsInstanceExists(2012, "PRACTICE", "0", DataInfo.TYPE_L1_EASY));

        var part = LessonAndPartIdentity.partIdentity.Find(p => p.partIdentity == 2012);
        Assert.True(part.statusDoneResources);
        Assert.Equal(new[] { 3002, 3003 }, part.listStepsId);
        Assert.Equal("3.0", Api.dicData["3003"].platform_code);
        var dragDrop = GameDataPool.resources["3003"];
        // Sprites keep the order of their resource names, and every listed sprite and audio must
        // be loaded.
        Assert.Equal(new[] { "1", "2" }, dragDrop.allSprite["quesImg"].Select(s => s.resourceName));
        Assert.Equal(new[] { "0", "1" }, dragDrop.allSprite["step2"].Select(s => s.resourceName));
        Assert.All(dragDrop.allSprite.Values.SelectMany(v => v), s => Assert.NotNull(s.sprite));
        Assert.All(dragDrop.allAudio["step1"].Concat(dragDrop.allAudio["audio"]), a => Assert.NotNull(a.audio));
        // Audio is saved per lesson as step id, A and index, and a video's url is its local file
        // path.
        Assert.True(File.Exists(Path(DataPath, "AudioClip", "1001", "3003A1.mp3")));
        string video = Path(DataPath, "VideoGame", "1001", "3001.mp4");
        Assert.Equal(video, GameDataPool.resources["3001"].allVideo["video"][0].url_Video);
        Assert.True(File.Exists(video));
        // Once both parts finish, the downloaded count equals the needed count.
        Assert.Equal(DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD, DEFINESchool.TOTAL_FILE_DOWNLOADED);
    }

    [Fact]
    public void AFileThatFailsToDownloadFiresTheErrorCallback()
    {
        OpenLesson();
        var practice = Mapper(2012);
        // The backend stops once the file total is known, so the part fails partway. A single
        // error call carries the failing file's backend URL, and the part stays not done.
        Assert.True(Player.RunUntil(() => DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD > 0));
        StopBackend();
        Assert.True(Player.RunUntil(() => practice.calls.Count > 0));
        Assert.StartsWith("error https://api.lessons-app.example/files/", practice.calls.Single());
        Assert.False(LessonAndPartIdentity.partIdentity.Find(p => p.partIdentity == 2012).statusDoneResources);
    }

    [Fact]
    public void ASecondDownloadOfAPartJoinsTheRunningOneAndACancelledOneCallsNothing()
    {
        OpenLesson();
        // A second InitData for part 2013 joins the running download. Both count as loaded parts,
        // and the file total reads 4.
        new DownloadSouceByPart().InitData(2013);
        new DownloadSouceByPart().InitData(2013);
        Assert.True(Player.RunUntil(() => DEFINESchool._totalPartLoaded == 2));
        Assert.Equal(4, DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD);

        // Part 2011 starts and is cancelled at once. After a second it has not counted as loaded
        // and has set no download error.
        new DownloadSouceByPart().InitData(2011);
        DataGameMapper.UseCancellationTokenSource();
        Player.Run(1f);
        Assert.Equal(2, DEFINESchool._totalPartLoaded);
        Assert.False(DEFINESchool.isDownloadError);
    }
}
