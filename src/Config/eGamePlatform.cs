namespace Config.Game
{
    /// <summary>
    /// A game step's platform: the integer before the first dot of Data.platform_code. A prefab
    /// platform's value is its index in StatusManagerWhilePlayingGame.GameType; codes from 200 up
    /// are games that GameLoader builds from their bundle.
    /// </summary>
    public enum eGamePlatform
    {
        G_PLATFORM_1 = 1,
        G_PLATFORM_2 = 2,
        G_PLATFORM_3 = 3,
        G_PLATFORM_4 = 4,
        G_PLATFORM_6 = 6,
        G_PLATFORM_7 = 7,
        G_PLATFORM_8 = 8,
        G_PLATFORM_11 = 11,
        G_PLATFORM_12 = 12,
        G_PLATFORM_13 = 13,
        G_PLATFORM_14 = 14,
        G_PLATFORM_15 = 15,
        G_PLATFORM_16 = 16,
        G_PLATFORM_18 = 18,
        // Bundle games that carry their own manager.
        G_PLATFORM_EXTRA_TRACING = 100,
        G_PLATFORM_EXTRA_RACING = 101,
        G_PLATFORM_STORY_LVL3 = 102,
    }
}
