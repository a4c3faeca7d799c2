/*
 * One numbered marker in a game progress row. InitData stores the zero-based game index, shows it
 * as index plus one and hides the connector on the final marker. ShowCurrent then styles the
 * marker as passed, current or upcoming by comparing its index with the current game.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class GameNumSchool : MonoBehaviour
    {
        [SerializeField] private GameObject _objPassed;
        [SerializeField] private GameObject _objConnect;
        [SerializeField] private Image _imgCircle;
        [SerializeField] private Image _imgBorder;
        [SerializeField] private Color32 _colorYellow;
        [SerializeField] private Color32 _colorBrown;
        [SerializeField] private Sprite _spCircleYellow;
        [SerializeField] private Sprite _spConnectYellow;
        [SerializeField] private TMP_Text _txtNum;
        
        private int numGame;

        public void InitData(int _num, bool _isFinal)
        {
            numGame = _num;
            if (_isFinal){
                _objConnect.SetActive(false);
            }
            _txtNum.text = (_num + 1).ToString();
        }

        /// <summary>
        /// Each branch changes only its own properties. A marker styled as current therefore keeps
        /// its yellow text and circle if it later becomes passed.
        /// </summary>
        public void ShowCurrent(int _currentGame)
        {
            if (numGame < _currentGame)
            {
                _objPassed.SetActive(true);
                _imgBorder.enabled = false;
            }
            else if (numGame == _currentGame)
            {
                _objPassed.SetActive(false);
                _txtNum.color = _colorYellow;
                _imgCircle.sprite = _spCircleYellow;
            }
            else
            {
                _objPassed.SetActive(false);
            }
        }
    }
}
