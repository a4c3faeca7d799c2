/*
 * One unit block in the lesson list: header text, the parent for lesson rows and a header image
 * that can be tinted. The caller fills _items before InitData. InitData then styles each row,
 * hides the last row's border and sets _height, which the controller uses for scroll offsets.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class AllLessonUnit : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtName;
        [SerializeField] private Transform _transParent;
        [SerializeField] private Image _imgHeader;

        public List<AllLessonItem> _items;
        public UnitInfoSchool _unitInfoSchool;
        /// <summary>
        /// Pixel height of the block, computed by InitData and summed by the controller's scroll
        /// code.
        /// </summary>
        public float _height;

        public Transform getTransParent()
        {
            return _transParent;
        }

        public void InitData(UnitInfoSchool _info)
        {
            _unitInfoSchool = _info;
            _txtName.text = $"Unit {_info._position} - {_info._unitVi}";

            // A unit with no rows returns here, so _height keeps its previous value.
            if(_items.Count == 0)
            {
                return;
            }

            int _count = _items.Count;
            for(int i = 0; i < _count; i++)
            {
                _items[i].ShowData(_info._isAllowShowContinue);
                if (i == _count - 1)
                {
                    _items[i].ShowBorder(false);
                }
            }
            // 84 for the header plus 100 per row; three lessons give 384.
            _height = 84 + (100 * _count);
            ReloadData();
        }

        public void ShowFocus(Color32 _color)
        {
            _imgHeader.color = _color;
        }

        public void ReloadData()
        {
        }

        private void DelayFindLessonNext()
        {
            for (int i = 0; i < _items.Count - 1; i++)
            {
                bool _isFinished = _items[i]._lessonInfo._isFinished && _items[i]._lessonInfo._score > 0;
                if(_items[i+1] != null)
                {
                    bool _isFinishedAfter = _items[i + 1]._lessonInfo._isFinished && _items[i + 1]._lessonInfo._score > 0;
                    if (_isFinished && !_isFinishedAfter)
                    {
                        _items[i + 1].ShowCanLearn();
                    }
                    else
                    {
                        if (_items[i + 1]._lessonInfo._isFinished && _items[i + 1]._lessonInfo._score > 0)
                        {
                            _items[i + 1].ShowPassed(true);
                        }
                        else
                        {
                            _items[i + 1].ShowNormal();
                        }
                    }
                }
            }
        }
    }
}
