using MiniGameFrameWork;
using UnityEngine;

/// <summary>
/// Base of the games the part manager builds from an asset bundle or a prefab and wires through
/// calls: the step id, the game's bundle, and the handlers it reports its end and scores to.
/// </summary>
public abstract class IGame : MonoBehaviour
{
    protected int mGameId;
    protected AssetBundle mAssetBundle;
    protected EduMiniGame.GameEndCallback mEndgame;
    protected EduMiniGame.UpPointHanler mUpPoint;
    protected EduMiniGame.UpFinalPointHanler mUpFinalPoint;

    public void SetGameID(int id)
    {
        mGameId = id;
    }

    public void SetAssetBundle(AssetBundle bundle)
    {
        mAssetBundle = bundle;
    }

    public void RegisterEndgame(EduMiniGame.GameEndCallback cb)
    {
        mEndgame += cb;
    }

    public void RegisterUpPointHandler(EduMiniGame.UpPointHanler h)
    {
        mUpPoint += h;
    }

    public void RegisterUpFinalPointHandler(EduMiniGame.UpFinalPointHanler h)
    {
        mUpFinalPoint += h;
    }

    /// <summary>Called once the game is wired, before it is shown.</summary>
    public virtual void SetupGame()
    {
    }

    public virtual void TestFunction(int id)
    {
    }
}

/// <summary>Builds the games of platforms from 200 up, each the "MiniGame" asset of its bundle.</summary>
public class GameLoader
{
    public static readonly GameLoader Instance = new GameLoader();

    public AssetBundle GetAssetBundle(string path)
    {
        return AssetBundle.LoadFromFile(path);
    }

    public IGame LoadGame(AssetBundle bundle, Config.Game.eGamePlatform platform, Transform parent)
    {
        return Object.Instantiate(bundle.LoadAsset<GameObject>("MiniGame"), parent).GetComponent<IGame>();
    }
}
