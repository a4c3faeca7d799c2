using UnityEngine.UI;

/// <summary>The app's scroll view: a ScrollRect that the background and the wheel follow.</summary>
public class MyScrollRect : ScrollRect
{
}
