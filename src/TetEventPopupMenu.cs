using UnityEngine;

/// <summary>
/// The Tết event popup over the English home: opened on a new day, or after a part is completed.
/// </summary>
public class TetEventPopupMenu : MonoBehaviour
{
    public bool IsNewDay { get; set; }
}
