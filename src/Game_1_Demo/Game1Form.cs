using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game_1_Demo
{
    /// <summary>The picture-choice screen: up to four option pictures with their buttons, the round count, the layers and the time bar.</summary>
    public class Game1Form : MonoBehaviour
    {
        public List<Image> image = new List<Image>();
        public List<Button> btn = new List<Button>();
        public FillBarGame1 fillbar;
        public GameObject bg;
        public GameObject videoRoot;
        public GameObject prefabSelection;
        public GameObject selectionRoot;
        public GameObject characterRoot;
        public GameObject itemRoot;
        public GameObject maxIndexRoot;
        public Text questsCount;

        /// <summary>Wires the option buttons of a round; a null action leaves that button without one.</summary>
        public void Initialize(UnityAction a, UnityAction b, UnityAction c, UnityAction d)
        {
            UnityAction[] actions = { a, b, c, d };
            for (int i = 0; i < btn.Count && i < actions.Length; i++)
            {
                btn[i].onClick.RemoveAllListeners();
                if (actions[i] != null)
                {
                    btn[i].onClick.AddListener(actions[i]);
                }
            }
        }
    }

    /// <summary>The time bar shown when a round has waited too long: full at SetTimeToMax, emptying over duration while it runs.</summary>
    public class FillBarGame1 : MonoBehaviour
    {
        public GameObject progress;
        public Slider slider;
        public float duration = 10f;
        private bool isStopped = true;

        public void SetTimeToMax()
        {
            slider.value = slider.maxValue;
        }

        public void SetValueRun(bool isStop)
        {
            isStopped = isStop;
        }

        private void Update()
        {
            if (!isStopped)
            {
                slider.value -= slider.maxValue * Time.deltaTime / duration;
            }
        }
    }

    /// <summary>The current round's correct option and the step's running score.</summary>
    public static class ResultQA
    {
        public static int res;
        public static float point;
    }
}
