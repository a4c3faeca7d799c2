using UnityEngine;

/// <summary>The screen's orientation, switched by the screens that need another one.</summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowPortraid()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
