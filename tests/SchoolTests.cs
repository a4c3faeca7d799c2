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

/// <summary>The School screens, run from the scene table as the host runs them, against the backend stand-in.</summary>
public class SchoolTests : AppTest
{
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static string Scene => SceneManager.GetActiveScene().name;
    static JalnenixKeyInt Keys => DataManager.Instance.jalnenixKeyInt;

    static void Until(Func<bool> condition) => Assert.True(Player.RunUntil(() => condition() || Player.Exceptions.Count > 0, 15), "timed out");

    /// <summary>A new account signed in on this device, as the onboarding's free trial makes it.</summary>
    Account SignIn()
    {
        LoadFirstScene();
        Assert.True(Await<bool>(cb => APIRequest.instance.ApiCreateNewUser(cb)));
        return Backend.GetAccount(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID));
    }

    /// <summary>A part's score on the server, as the game scene uploads it: (step id, content, point) per round.</summary>
    static void Score(Account account, int lesson, int part, float score, params (string step, string content, float point)[] rounds)
    {
        var steps = new JObject();
        foreach (var r in rounds) steps[r.step] = new JObject { ["point"] = r.point, ["result"] = new JObject { ["1"] = new JObject { ["content"] = r.content, ["point"] = r.point } } };
        account.PartScores[part] = new PartScore { LevelId = 224, UnitId = 101, LessonId = lesson, PartId = part, Score = score, Steps = steps };
        (account.LastLevelId, account.LastUnitId, account.LastLessonId) = (224, 101, lesson);
    }

    static void OpenHome()
    {
        SceneManager.LoadScene("School_Home");
        Until(() => Find<LessonSchool>() != null || Find<HomeEndLevelSchool>() != null);
    }

    /// <summary>The lesson's media are on this device, as the download panel leaves them.</summary>
    static void Downloaded(int lesson)
    {
        PlayerPrefs.SetInt(DEFINESchool.LESSON_HAS_DOWNLOADED, lesson);
        Directory.CreateDirectory($"{Application.persistentDataPath}/GameData/{lesson}");
    }

    static HomePartSchool[] OpenLesson()
    {
        Find<LessonSchool>().OnClickLesson();
        Until(() => Object.FindObjectsOfType<HomePartSchool>().Length > 0);
        Player.Run(0.3f);
        return Object.FindObjectsOfType<HomePartSchool>();
    }

    [Fact]
    public void Debug1()
    {
        var account = SignIn();
        Score(account, 1001, 2011, 80);
        Downloaded(1001);
        OpenHome();
        var parts = OpenLesson();
        foreach (var p in parts) Console.WriteLine($"{p._data._name} {p._data._isCurrentActive} {p._data._scorePart} {Field<Image>(p, "_imgBackground").color} {Field<Image>(p, "_icon").sprite?.name}");
        Find<HomeManagerSchool>().OnClickBackPart();
        Player.Run(1);
        Find<HomeManagerSchool>().OnClickTopicList();
        Player.Run(1);
        foreach (var u in Object.FindObjectsOfType<AllLessonUnit>()) Console.WriteLine($"{Field<TMP_Text>(u, "_txtName").text} {u._items.Count} {Field<Image>(u, "_imgHeader").color}");
        foreach (var i in Object.FindObjectsOfType<AllLessonItem>()) Console.WriteLine($"{Field<TMP_Text>(i, "_txtNameVi").text} {Field<GameObject>(i, "_objNext").activeSelf} {Field<GameObject>(i, "_objPassed").activeSelf}");
        Object.FindObjectsOfType<AllLessonItem>().First(i => i._lessonInfo._idLesson == 1003).OnClickLesson();
        Player.Run(1);
        Find<AllLessonControllerSchool>().DownloadSuccessed();
        Until(() => Scene == "School_Home" && Object.FindObjectsOfType<HomePartSchool>().Length > 0);
        Player.Run(1);
        Console.WriteLine(Field<TextMeshProUGUI>(Find<HomeUIManagerSchool>(), "_txtLessonName").text);
        foreach (var e in Player.Exceptions) Console.WriteLine(e);
        Assert.Empty(Player.Exceptions);
    }
}
