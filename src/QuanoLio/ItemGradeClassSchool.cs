/*
 * Marks a grade or class list item: ShowSelected tints the image and ShowUnSelected fades the name
 * text, and neither call undoes what the other set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class ItemGradeClassSchool : MonoBehaviour
    {
        [SerializeField] private Image _img;
        [SerializeField] private TMP_Text _txtName;
        [SerializeField] private Color32 _colorSelected;
        [SerializeField] private Color32 _colorTextFade;
        public void ShowSelected()
        {
            _img.color = _colorSelected;
        }
        public void ShowUnSelected()
        {
            _txtName.color = _colorTextFade;
        }
    }
}
