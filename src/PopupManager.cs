using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's message dialogs: a dialog shows its title, message and buttons until one is pressed;
/// the host presses OK through Press.
/// </summary>
public class PopupManager : MonoBehaviour
{
    public enum DialogType
    {
        OkDialog
    }

    private static readonly List<PopupManager> _dialogs = new List<PopupManager>();

    public string title;
    public string message;
    public string[] buttons;
    public DialogType type;
    private Action[] _actions;

    /// <summary>Shows a dialog; an OK dialog runs the last action when OK is pressed.</summary>
    public static void PopUpDialog(string title, string msg, string btn1, string btn2, string btn3, DialogType type, Action onButton1, Action onButton2)
    {
        var dialog = new GameObject("PopupDialog").AddComponent<PopupManager>();
        dialog.title = title;
        dialog.message = msg;
        dialog.buttons = new[] { btn1, btn2, btn3 };
        dialog.type = type;
        dialog._actions = new[] { onButton1, onButton2 };
        _dialogs.Add(dialog);
        Debug.Log("Dialog: " + title + " - " + msg + " [" + btn1 + "]");
    }

    /// <summary>Presses OK: the dialog closes and its action runs.</summary>
    public void Press()
    {
        HideDialog();
        _actions[1]?.Invoke();
    }

    private void HideDialog()
    {
        _dialogs.Remove(this);
        Destroy(gameObject);
    }

    public static void HideAll()
    {
        foreach (var dialog in _dialogs.ToArray())
        {
            dialog.HideDialog();
        }
    }
}
