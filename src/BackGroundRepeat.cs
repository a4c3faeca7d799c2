/*
 * Scrolls a mesh's material texture sideways as a scroll view moves, and on Start swaps in the
 * home theme texture when the theme is ready.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BackGroundRepeat : MonoBehaviour
{
    public float SlowBG = 5f;
    public MyScrollRect scrollHorizontal;
    private Material mat;

    private UnityEvent changeTheme = new UnityEvent();

    private void Awake()
    {
        // Reading renderer.material gives this renderer its own material instance, so offset and
        // texture changes do not reach other users of the shared material.
        mat = GetComponent<MeshRenderer>().material;
    }

    void Start()
    {
        scrollHorizontal.onValueChanged.AddListener(RepeatBG);
        changeTheme.AddListener(OnUpdateTheme);
        changeTheme?.Invoke();
    }

    private void RepeatBG(Vector2 value )
    {
        Vector2 offset = mat.mainTextureOffset;
        // With SlowBG 5 the subtracted term is 0.41/5 = 0.082, so a normalized position of 0.5
        // gives an offset of 0.418.
        offset.x = scrollHorizontal.horizontalNormalizedPosition - 0.41f/SlowBG;
        mat.mainTextureOffset = offset;
    }

    private void OnUpdateTheme()
    {
        if(ThemeController.Instance.IsThemePrepare())
        {
            Texture texTheme = ThemeController.Instance.LoadTexture(ThemeController.Instance.MConfigObject.bgFolder.bg_Home_long);
            if (texTheme)
                mat.mainTexture = texTheme;
        }
    }

    private void OnDestroy()
    {
        changeTheme?.RemoveAllListeners();
    }
}
