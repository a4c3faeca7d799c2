using UnityEngine;

/// <summary>
/// The loading scene (Define.SCENE_SHOW_LOADING_MAIN): it goes on to nextScene once it has shown.
/// </summary>
public class ShowLoadingController : MonoBehaviour
{
    public static string nextScene;

    private void Start()
    {
        Define.LoadSceneAsync(nextScene);
    }
}
