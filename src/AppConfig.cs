using UnityEngine;

/// <summary>The app's build settings, as the screens show them (the version on the account screen).</summary>
public class AppConfig
{
    static AppConfig instance;

    /// <summary>The version shown to the user: the player's application version.</summary>
    public string bundleVersionCode = Application.version;

    public static AppConfig GetInstance()
    {
        return instance ?? (instance = new AppConfig());
    }
}
