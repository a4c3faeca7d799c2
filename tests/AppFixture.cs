using System;
using System.Collections;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player with its own persistent data folder and the host's scene table,
/// against one backend stand-in started in-process, as the host does.
/// </summary>
public abstract class AppTest : IDisposable
{
    static Server.BackendServer server;
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    /// <summary>The backend stand-in, restarted when a test has stopped it.</summary>
    protected static Server.BackendServer Backend
    {
        get
        {
            if (server == null)
            {
                Player.Hosts = "";
                server = Program.StartBackend();
            }
            return server;
        }
    }

    protected AppTest()
    {
        Player.Reset();
        Player.PersistentDataPath = DataPath;
        PlayerPrefs.Reload();
        SceneTable.Register();
        _ = Backend;
    }

    /// <summary>Stops the backend; the next test gets a new one.</summary>
    protected static void StopBackend()
    {
        server.Stop();
        server = null;
    }

    /// <summary>Loads the first scene, which holds APIRequest, DataManager and the dispatchers.</summary>
    protected static void LoadFirstScene()
    {
        SceneManager.LoadScene("School_FirstScene");
        Player.Run(0.1f);
        Player.RunUntil(() => Player.RequestsInFlight == 0, 5);
    }

    /// <summary>Runs the player loop until the callback handed to start has answered; fails on an exception of the app.</summary>
    protected static T Answer<T>(Action<Action<T>> start)
    {
        bool done = false;
        T result = default;
        start(r => { result = r; done = true; });
        Player.RunUntil(() => done || Player.Exceptions.Count > 0);
        Assert.Empty(Player.Exceptions);
        Assert.True(done, "no answer");
        return result;
    }

    /// <summary>Runs a coroutine of the app on the player loop until its callback has answered.</summary>
    protected static T Await<T>(Func<Action<T>, IEnumerator> call)
    {
        return Answer<T>(cb => APIRequest.instance.StartCoroutine(call(cb)));
    }

    /// <summary>Runs a coroutine of the app that has no callback to its end.</summary>
    protected static void Await(IEnumerator call)
    {
        Answer<bool>(cb => APIRequest.instance.StartCoroutine(Then(call, cb)));
    }

    /// <summary>Runs a UniTask call of the app on the player loop until it returns.</summary>
    protected static T Await<T>(UniTask<T> task)
    {
        return Answer<T>(cb => Then(task, cb).Forget());
    }

    static IEnumerator Then(IEnumerator call, Action<bool> callback)
    {
        yield return call;
        callback(true);
    }

    static async UniTaskVoid Then<T>(UniTask<T> task, Action<T> callback)
    {
        callback(await task);
    }

    public virtual void Dispose()
    {
        Player.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
