using UnityEngine;

/// <summary>
/// The app-wide "please wait" spinner: one at a time, shown over the given parent (or on its own)
/// until HideCycle.
/// </summary>
public static class WaitingCycle
{
    private static GameObject _cycle;

    public static void WaitingForResponse(Transform parent = null)
    {
        HideCycle();
        _cycle = new GameObject("WaitingCycle");
        if (parent != null)
        {
            _cycle.transform.SetParent(parent, false);
        }
    }

    public static void HideCycle()
    {
        if (_cycle != null)
        {
            Object.Destroy(_cycle);
        }
        _cycle = null;
    }
}
