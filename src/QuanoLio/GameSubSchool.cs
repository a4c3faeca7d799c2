/*
 * Lays out an English and a Vietnamese subtitle line. If both strings are empty, both lines are
 * hidden. If only one is present, that line is shown alone, and a Vietnamese-only line is moved up
 * to y 20. If both are present, English sits at y 20 above Vietnamese at y -15.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace QuanoLio
{
    public class GameSubSchool : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectSubEN;
        [SerializeField] private RectTransform _rectSubVN;
        [SerializeField] private TMP_Text _txtSubVN;
        [SerializeField] private TMP_Text _txtSubEN;

        public void InitData(string _subEN, string _subVN)
        {
            if (string.IsNullOrEmpty(_subEN) && string.IsNullOrEmpty(_subVN))
            {
                _txtSubEN.gameObject.SetActive(false);
                _txtSubVN.gameObject.SetActive(false);
            }
            else
            {
                if (_txtSubEN && !string.IsNullOrEmpty(_subEN))
                {
                    _txtSubEN.text = _subEN;
                    _txtSubEN.gameObject.SetActive(true);
                }
                else
                {
                    _rectSubVN.anchoredPosition = new Vector2(0, 20);
                    _txtSubVN.gameObject.SetActive(true);
                    _txtSubEN.gameObject.SetActive(false);
                }
                
                if (_txtSubVN && !string.IsNullOrEmpty(_subVN))
                {
                    _txtSubVN.text = _subVN;
                    _txtSubVN.gameObject.SetActive(true);
                }
                else
                {
                    // An English-only line keeps whatever anchored position it had from an earlier
                    // call. Only the Vietnamese-only and both-present cases set positions.
                    _txtSubVN.gameObject.SetActive(false);
                    _txtSubEN.gameObject.SetActive(true);
                }

                // This runs last, so it overrides the visibility set by the two branches above.
                if (!string.IsNullOrEmpty(_subEN) && !string.IsNullOrEmpty(_subVN))
                {
                    _rectSubEN.anchoredPosition = new Vector2(0, 20f);
                    _rectSubVN.anchoredPosition = new Vector2(0, -15f);
                    _txtSubEN.gameObject.SetActive(true);
                    _txtSubVN.gameObject.SetActive(true);
                }
            }
        }

    }
}
