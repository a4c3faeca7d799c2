/// <summary>The build's settings; mAllowNextGame shows the testers' button that skips a game.</summary>
public class AppConfig
{
    private static readonly AppConfig instance = new AppConfig();

    public bool mAllowNextGame;

    public static AppConfig GetInstance()
    {
        return instance;
    }
}
