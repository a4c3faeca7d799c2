using System.IO;
using UnityEngine;

/// <summary>
/// The in-app theme (APIRequest.themeInApp): once it is known, its art replaces the built-in one.
/// </summary>
public class ThemeController
{
    private static ThemeController _instance;

    public static ThemeController Instance
    {
        get { return _instance ?? (_instance = new ThemeController()); }
    }

    public ThemeResponse MConfigObject
    {
        get { return APIRequest.instance.themeInApp; }
    }

    public bool IsThemePrepare()
    {
        return MConfigObject != null;
    }

    /// <summary>The theme file at that path under the persistent data folder; null when it is not there.</summary>
    public Texture LoadTexture(string path)
    {
        string file = Application.persistentDataPath + path;
        if (string.IsNullOrEmpty(path) || !File.Exists(file)) return null;
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(file));
        return tex;
    }
}
