using System;
using UnityEngine;

namespace L1
{
    /// <summary>The level-1 lesson report: a tapped recording of the child is handed to it to play.</summary>
    public class PanelLessonReportL1 : MonoBehaviour
    {
        public static Action<AudioClip> actionSpeakOnClick;
    }
}
