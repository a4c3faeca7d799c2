namespace QuanoLio
{
    /// <summary>The face a flash-card story page shows: the text (front) or the picture (back).</summary>
    public enum ePageStage
    {
        ePage_front,
        ePage_back,
    }

    public enum ePageTransition
    {
        ePage_Next,
        ePage_Previous,
    }
}
