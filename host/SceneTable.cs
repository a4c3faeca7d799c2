// The scene table: what each of the app's scenes holds, as its scene file would (used by the host and the tests).
using UnityHost;

public static partial class SceneTable
{
    /// <summary>Every scene's root objects hold one dispatcher per namespace, awake before the screens' Start.</summary>
    internal static void Dispatchers()
    {
        Player.Spawn<QuanoLio.EventDispatcher>("QuanoLio.EventDispatcher");
        Player.Spawn<IxtaNix.EventDispatcher>("IxtaNix.EventDispatcher");
        Player.Spawn<MATH_JALNENIX.EventDispatcher>("MATH_JALNENIX.EventDispatcher");
    }

    // Each group of screens registers its scenes in its own file.
    static partial void RegisterSchool();
    static partial void RegisterGames();
    static partial void RegisterOnboarding();
    static partial void RegisterMisc();

    public static void Register()
    {
        RegisterSchool();
        RegisterGames();
        RegisterOnboarding();
        RegisterMisc();
        Player.RegisterScene("School_FirstScene", () =>
        {
            Dispatchers();
            Player.Spawn<DataManager>();
            Player.Spawn<SoundManager>();
            Player.Spawn<APIRequest>();
            Player.Spawn<ReloadSceneOnKeyDown>();
        });
    }
}
