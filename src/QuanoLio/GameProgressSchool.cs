/*
 * Builds a row of GameNumSchool markers and updates them together. InitData instantiates one
 * marker per game and turns on the layout group at the end of the frame. ShowCurrentProgressGame
 * passes the zero-based current game to every marker.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class GameProgressSchool : MonoBehaviour
    {
        [SerializeField] private HorizontalLayoutGroup _horizon;
        [SerializeField] private GameObject _gameNumPrefab;
        [SerializeField] private Transform _transParent;
        [SerializeField] private List<GameNumSchool> _gameNumList;

        private void Start()
        {
            // Start replaces the serialized list with an empty one. InitData must therefore run
            // after Start, or the markers it creates are no longer tracked for
            // ShowCurrentProgressGame.
            _gameNumList = new List<GameNumSchool>();
        }

        public void InitData(int _totalGame)
        {
            for (int i = 0; i < _totalGame; i++)
            {
                // For a total of 3, the markers get indices 0, 1 and 2, and only index 2 is
                // flagged as final.
                GameObject _objTemp = Instantiate(_gameNumPrefab, _transParent);
                GameNumSchool _gameNum = _objTemp.GetComponent<GameNumSchool>();
                _gameNum.InitData(i, i == _totalGame - 1);
                _gameNumList.Add(_gameNum);
            }

            StartCoroutine(DelayUpdateHorizontal());
        }

        IEnumerator DelayUpdateHorizontal()
        {
            yield return new WaitForEndOfFrame();
            _horizon.enabled = true;
        }

        public void ShowCurrentProgressGame(int _current)
        {
            for(int i = 0; i < _gameNumList.Count; i++)
            {
                _gameNumList[i].ShowCurrent(_current);
            }
        }
    }
}
