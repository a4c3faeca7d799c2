using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Kept on a pop-up whose backdrop is tinted while it shows; ResetColor puts the backdrop back to
/// the colour it had when it woke.
/// </summary>
public class ColorCamera : MonoBehaviour
{
    [SerializeField] private Image _backdrop;
    private Color _colorDefault;

    private void Awake()
    {
        _colorDefault = _backdrop.color;
    }

    public void ResetColor()
    {
        _backdrop.color = _colorDefault;
    }
}
