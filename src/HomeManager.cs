using UnityEngine;

/// <summary>
/// The English home's holder of prefabs and canvases that popups opened from it use, such as the
/// parent gate.
/// </summary>
public class HomeManager : MonoBehaviour
{
    public static HomeManager instance;

    public GameObject PanelParentLock;
    public GameObject canvas2;

    private void Awake()
    {
        instance = this;
    }
}
