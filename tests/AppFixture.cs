using System;
using System.IO;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh player with its own persistent data folder and the host's scene table.</summary>
public abstract class AppTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    protected AppTest()
    {
        Player.Reset();
        Player.PersistentDataPath = DataPath;
        UnityEngine.PlayerPrefs.Reload();
        SceneTable.Register();
    }

    public virtual void Dispose()
    {
        Player.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
