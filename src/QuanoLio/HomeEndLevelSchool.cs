/*
 * Writes the end-of-level congratulation and title from DataManager's current level when the
 * object starts.
 */
using UnityEngine;
using TMPro;

namespace QuanoLio
{
    public class HomeEndLevelSchool : MonoBehaviour
    {
        [SerializeField] TMP_Text _txtCongratulations;
        [SerializeField] TMP_Text _txtTitle;

        void Start()
        {
            ShowData();
        }
        public void ShowData()
        {
            // Both texts are set only when _txtTitle is assigned; level 3 names Level 3 as
            // finished and Level 4 as next.
            if (_txtTitle)
            {
                _txtCongratulations.text = "Chúc mừng lớp đã hoàn thành bài học cuối cùng của Level " + DataManager.Instance.jalnenixKeyInt.level + ". " +
                    "Hãy cùng tiếp tục các bài học thú vị ở Level " + (DataManager.Instance.jalnenixKeyInt.level + 1) + " nhé!";
                _txtTitle.text = string.Format("{0} {1}","HẾT LEVEL ",DataManager.Instance.jalnenixKeyInt.level);
            }
        }
    }

}
