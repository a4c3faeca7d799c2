using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen orientation the app's scenes ask for, one instance kept across scenes, with the
/// canvas scalers that follow it.
/// </summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

    public List<CanvasScaler> scalers = new List<CanvasScaler>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowPortraid()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    /// <summary>Landscape-left, or portrait for false.</summary>
    public void ShowLandScapeLeft(bool isLandscape)
    {
        Screen.orientation = isLandscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }
}
