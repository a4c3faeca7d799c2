/*
 * Tests the app's core pieces inside the player: reloading the first scene with R, the three
 * namespaces' event dispatchers, lesson data saved to PlayerPrefs, phone number formatting, and
 * two components that act on a timer. Player.Step and Player.Run advance Unity's loop, so
 * destroys, reloads and timers take effect only after them.
 */
using System;
using System.Collections.Generic;
using QuanoLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

public class CoreTests : AppTest
{
    [Fact]
    public void FirstSceneLoadsAndReloadsOnKeyR()
    {
        SceneManager.LoadScene("School_FirstScene");
        Player.Run(1f);
        // The old dispatcher is held so the reload can be shown to replace it.
        var before = QuanoLio.EventDispatcher.Instance;
        Assert.NotNull(Object.FindObjectOfType<ReloadSceneOnKeyDown>());
        // The reload happens on the frame after the key press.
        Player.PressKey(KeyCode.R);
        Player.Step();
        // A destroyed Unity object compares equal to null through Unity's == operator, though the
        // reference is still set, so Assert.Null would not work here.
        Assert.True(before == null);
        Assert.NotNull(QuanoLio.EventDispatcher.Instance);
        Assert.NotSame(before, QuanoLio.EventDispatcher.Instance);
        Assert.Equal("School_FirstScene", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void EachNamespaceDispatcherReachesItsListenersUntilRemoved()
    {
        SceneManager.LoadScene("School_FirstScene");
        var host = Player.Spawn<ZPositionReset>();
        var heard = new List<string>();
        // Each listener tags what it heard with its namespace's letter, so the log shows which
        // dispatcher delivered the post.
        Action<object> q = p => heard.Add("Q" + p), i = p => heard.Add("I" + p), m = p => heard.Add("M" + p);
        QuanoLio.EventDispatcherExtension.RegisterListener(host, EventID.HOME_SHOW_PART, q);
        IxtaNix.EventDispatcherExtension.RegisterListener(host, EventID.HOME_SHOW_PART, i);
        MATH_JALNENIX.EventDispatcherExtension.RegisterListener(host, EventID.HOME_SHOW_PART, m);

        QuanoLio.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 1);
        IxtaNix.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 2);
        MATH_JALNENIX.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 3);
        // No listener is registered for HOME_SHOW_HOME, so this post adds nothing.
        QuanoLio.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_HOME, 4);
        Assert.Equal(new[] { "Q1", "I2", "M3" }, heard);

        QuanoLio.EventDispatcherExtension.RemoveListener(host, EventID.HOME_SHOW_PART, q);
        IxtaNix.EventDispatcherExtension.RemoveListener(host, EventID.HOME_SHOW_PART, i);
        // After removal, these posts reach no one; the maths listener stays registered but gets no
        // post.
        QuanoLio.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 5);
        QuanoLio.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 5);
        IxtaNix.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 6);
        Assert.Equal(new[] { "Q1", "I2", "M3" }, heard);
    }

    [Fact]
    public void MathDispatcherOutlivesADestroyedDuplicateAndPostsWithoutOneAreDropped()
    {
        SceneManager.LoadScene("School_FirstScene");
        var host = Player.Spawn<ZPositionReset>();
        var dispatcher = MATH_JALNENIX.EventDispatcher.Instance;
        Assert.True(MATH_JALNENIX.EventDispatcher.HasInstance());
        // A second dispatcher is spawned and destroyed; the first one stays the instance.
        Object.Destroy(Player.Spawn<MATH_JALNENIX.EventDispatcher>("Duplicate").gameObject);
        Player.Step();
        Assert.Same(dispatcher, MATH_JALNENIX.EventDispatcher.Instance);
        var heard = new List<object>();
        MATH_JALNENIX.EventDispatcherExtension.RegisterListener(host, EventID.HOME_SHOW_PART, heard.Add);
        MATH_JALNENIX.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 1);
        Assert.Equal(new object[] { 1 }, heard);

        dispatcher.DestroySingleton();
        Player.Step();
        Assert.False(MATH_JALNENIX.EventDispatcher.HasInstance());
        // With no dispatcher, the post is dropped and the listener hears nothing more.
        MATH_JALNENIX.EventDispatcherExtension.PostEvent(host, EventID.HOME_SHOW_PART, 2);
        Assert.Equal(new object[] { 1 }, heard);
    }

    [Fact]
    public void SavedLessonDataSurvivesARestartAndIsKeptPerLesson()
    {
        // Reload stands for a restart; data is found only under the same id and key it was saved
        // with.
        new SaveOffline().SaveData(7, "{\"parts\":3}", "JSON_TEST");
        PlayerPrefs.Reload();
        Assert.Equal("{\"parts\":3}", new SaveOffline().getDataSaved(7, "JSON_TEST"));
        Assert.Null(new SaveOffline().getDataSaved(8, "JSON_TEST"));
        Assert.Null(new SaveOffline().getDataSaved(7, "JSON_OTHER"));
    }

    [Fact]
    public void PhoneNumbersGetTheCountryPrefixAndMask()
    {
        // Surrounding spaces are trimmed and a leading 0 becomes +84; a number starting with 84
        // gains only the +, and any other digits get +84 in front.
        Assert.Equal("+84912345678", PhoneNumberFormat.ConvertPhoneNumberToString(" 0912345678 "));
        Assert.Equal("+84912345678", PhoneNumberFormat.ConvertPhoneNumberToString("84912345678"));
        Assert.Equal("+84912", PhoneNumberFormat.ConvertPhoneNumberToString("912"));
        // The last three characters become x; a three-character input is returned unchanged.
        Assert.Equal("12xxx", PhoneNumberFormat.Hide3CharactersLast("12345"));
        Assert.Equal("123", PhoneNumberFormat.Hide3CharactersLast("123"));
    }

    [Fact]
    public void AutoHideTimerHidesItsObjectAfterEachEnable()
    {
        IxtaNix.AutoHideTimer timer = null;
        Player.Build(() =>
        {
            timer = new GameObject("timer").AddComponent<IxtaNix.AutoHideTimer>();
            // The private timeAlive field is set through reflection to one second.
            typeof(IxtaNix.AutoHideTimer).GetField("timeAlive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(timer, 1f);
        });
        Player.Run(0.9f);
        Assert.True(timer.gameObject.activeSelf);
        Player.Run(0.2f);
        Assert.False(timer.gameObject.activeSelf);
        // Enabling the object again restarts the countdown, so it hides again after another
        // second.
        timer.gameObject.SetActive(true);
        Player.Run(1.1f);
        Assert.False(timer.gameObject.activeSelf);
    }

    [Fact]
    public void ZPositionResetZeroesZAfterAQuarterSecond()
    {
        var reset = Player.Spawn<ZPositionReset>();
        var rect = reset.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(5, 6, 7);
        // At 0.2 seconds z is still 7; by 0.3 seconds only z is zeroed and x and y are kept.
        Player.Run(0.2f);
        Assert.Equal(7, rect.anchoredPosition3D.z);
        Player.Run(0.1f);
        Assert.Equal(new Vector3(5, 6, 0), rect.anchoredPosition3D);
    }
}
