using UnityEngine;

/// <summary>The app's build settings, as the screens show them (the version on the account screen, the game scene's skip button).</summary>
public class AppConfig
{
    static AppConfig instance;

    /// <summary>The version shown to the user: the player's application version.</summary>
    public string bundleVersionCode = Application.version;
    /// <summary>Shows the testers' button that skips a game; off in a release build.</summary>
    public bool mAllowNextGame;

    public static AppConfig GetInstance()
    {
        return instance ?? (instance = new AppConfig());
    }
}
