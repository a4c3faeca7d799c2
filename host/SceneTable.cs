// The scene table: what each of the app's scenes holds, as its scene file would (used by the host and the tests).
using UnityHost;

public static class SceneTable
{
    /// <summary>Every scene's root objects hold one dispatcher per namespace, awake before the screens' Start.</summary>
    static void Dispatchers()
    {
        Player.Spawn<QuanoLio.EventDispatcher>("QuanoLio.EventDispatcher");
        Player.Spawn<IxtaNix.EventDispatcher>("IxtaNix.EventDispatcher");
        Player.Spawn<MATH_JALNENIX.EventDispatcher>("MATH_JALNENIX.EventDispatcher");
    }

    public static void Register()
    {
        Player.RegisterScene("School_FirstScene", () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<ReloadSceneOnKeyDown>();
        });
    }
}
