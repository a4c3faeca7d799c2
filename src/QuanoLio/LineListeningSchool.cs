/*
 * One row of the listening list. SetContent writes the word when the label is assigned, and
 * ShowBorder(true) hides the row's divider, which the report does only for the last row.
 */
using TMPro;
using UnityEngine;

namespace QuanoLio
{
    public class LineListeningSchool : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _txtName;
        [SerializeField] private GameObject _objBorder;

        public void SetContent(string _content)
        {
            if (!_txtName)
            {
                return;
            }
            _txtName.text = _content;
        }

        public void ShowBorder(bool _isFinal)
        {
            if (_isFinal)
            {
                _objBorder.SetActive(false);
            }
        }
    }
}
