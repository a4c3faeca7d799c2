using UnityEngine;

/// <summary>The screen's orientation, kept across scenes: games play in landscape, the school screens are portrait.</summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;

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
}
