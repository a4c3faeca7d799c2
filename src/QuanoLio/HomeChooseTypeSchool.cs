/*
 * Lets the user pick a grade, then a class of that grade, from two TMP dropdowns filled from
 * _gradeData, and keeps the picks in _currentGrade and _currentClass. Start hooks the listeners
 * and calls ShowData, which lists every grade, falls back to the first grade and class when
 * nothing is preset, and rebuilds the class list through ShowDatabByType and getOptionByType.
 * Update flips each mask while its list is open and, once per opening, marks the item whose toggle
 * is on. Selecting or closing destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Compent;
using System.Linq;
using System;
using TMPro;

namespace QuanoLio
{
    public class HomeChooseTypeSchool : MonoBehaviour
    {
        /// <summary>
        /// Source of every option; ShowData indexes [0] of gradeTotal and of its first listClass,
        /// so it needs at least one grade and one class there.
        /// </summary>
        public GradeTotal _gradeData;
        [SerializeField] GameObject _btnSelect;
        [SerializeField] TMP_Dropdown _dropdownGrade;
        [SerializeField] TMP_Dropdown _dropdownClass;
        [SerializeField] Transform _transMaskGrade;
        [SerializeField] Transform _transMaskClass;
        private List<string> _optionGrade = new List<string>();
        private List<string> _optionClass = new List<string>();

        /// <summary>
        /// A value that is non-empty when ShowData runs is kept as the preset pick instead of the
        /// first grade or class.
        /// </summary>
        public string _currentGrade, _currentClass;

        public void OnSelect()
        {
            OnClose();
        }
        public void OnClose()
        {
            Destroy(this.gameObject);
        }

        void Start()
        {
            _optionGrade = new List<string>();
            _optionClass = new List<string>();

            // The lambdas drop the index and pass the dropdown, so each handler reads the picked
            // text from its options.
            _dropdownGrade.onValueChanged.AddListener(a => DropdownValueChangedGrade(_dropdownGrade));
            _dropdownClass.onValueChanged.AddListener(a => DropdownValueChangedClass(_dropdownClass));

            ShowData();
        }

        private void DropdownValueChangedGrade(TMP_Dropdown change)
        {
            string nameGrade = change.options[change.value].text;
            // Re-picking the shown grade does nothing, so the class list and the chosen class are
            // kept; another grade takes its first class, the one its list then shows.
            if (!nameGrade.Equals(_currentGrade))
            {
                _currentGrade = nameGrade;
                ShowDatabByType(_currentGrade);
                _currentClass = _optionClass.FirstOrDefault();
            }
        }

        private void DropdownValueChangedClass(TMP_Dropdown change)
        {
            // Keeps the caption text rather than the index, so the pick can be compared with a
            // nameClass.
            _currentClass = change.options[change.value].text;
        }

        private void OnDisable()
        {
            _dropdownGrade.ClearOptions();
            _dropdownClass.ClearOptions();
        }
        bool _isCheckOpenClass = true;
        private void ShowData()
        {
            for (int i = 0; i < _gradeData.gradeTotal.Count; i++)
            {
                _optionGrade.Add(_gradeData.gradeTotal[i].nameGrade);
            }

            _currentGrade = string.IsNullOrEmpty(_currentGrade) ? _gradeData.gradeTotal[0].nameGrade : _currentGrade;
            _currentClass = string.IsNullOrEmpty(_currentClass) ? _gradeData.gradeTotal[0].listClass[0].nameClass : _currentClass;

            if (_dropdownGrade.options.Count > 0)
            {
                _dropdownGrade.ClearOptions();
            }

            _dropdownGrade.AddOptions(_optionGrade);
            _dropdownGrade.RefreshShownValue();

            // The dropdown values are set to a preset _currentGrade and _currentClass, so their
            // captions and list marks show them and picking the first item still raises a change.
            _dropdownGrade.value = Math.Max(0, _optionGrade.IndexOf(_currentGrade));
            _dropdownGrade.captionText.text = _currentGrade;

            ShowDatabByType(_currentGrade);
            // A preset class missing from the rebuilt list gives IndexOf -1, which Math.Max turns
            // into 0; a preset grade 2 with the default class taken from the first grade, and no
            // class of that name in grade 2, shows grade 2's first class.
            _dropdownClass.value = Math.Max(0, _optionClass.IndexOf(_currentClass));
        }

        private void ShowDatabByType(string _type)
        {
            // getOptionByType appends to _optionClass itself and returns that same list, so this
            // Clear keeps the previous grade's classes from piling up.
            _optionClass.Clear();
            _optionClass = getOptionByType(_type);
            if (_dropdownClass.options.Count > 0)
            {
                _dropdownClass.ClearOptions();
            }

            _dropdownClass.AddOptions(_optionClass);
            _dropdownClass.RefreshShownValue();
        }

        private List<string> getOptionByType(string _type)
        {
            // Looks the grade up by _currentGrade, which callers set first; with no matching grade
            // nothing is added and the class dropdown ends up empty.
            if (_gradeData.gradeTotal.Any(x => x.nameGrade.Equals(_currentGrade)))
            {
                List<DataClass> dataClass = _gradeData.gradeTotal.FirstOrDefault(x => x.nameGrade.Equals(_currentGrade)).listClass;
                for (int i = 0; i < dataClass.Count; i++)
                {
                    _optionClass.Add(dataClass[i].nameClass);
                }
            }

            return _optionClass;
        }

        bool _isCheckOpenGrade = false;
        /// <summary>
        /// Each check flag goes true on any frame its list is closed and false after the first open
        /// frame, so the marking runs once per opening, not every frame.
        /// </summary>
        private void Update()
        {
            if (_dropdownGrade.IsExpanded)
            {
                // The mask is flipped vertically while the list is open and restored on close.
                _transMaskGrade.localScale = new Vector2(1, -1);
                if (_isCheckOpenGrade)
                {
                    ShowGradeSelected();
                    _isCheckOpenGrade = false;
                }
            }
            else
            {
                _isCheckOpenGrade = true;
                _transMaskGrade.localScale = new Vector2(1, 1);
            }

            if (_dropdownClass.IsExpanded)
            {
                if (_isCheckOpenClass)
                {
                    ShowClassSelected();
                    _isCheckOpenClass = false;
                }

                _transMaskClass.localScale = new Vector2(1, -1);
            }
            else
            {
                _isCheckOpenClass = true;
                _transMaskClass.localScale = new Vector2(1, 1);
            }
        }

        private void ShowGradeSelected()
        {
            Toggle[] arrToggle = _dropdownGrade.GetComponentsInChildren<Toggle>(true);
            // Starts at 1, so the first Toggle found, inactive ones included, is never marked;
            // each other item shows selected when its toggle is on.
            for (int i = 1; i < arrToggle.Length; i++)
            {
                if (arrToggle[i].isOn)
                {
                    arrToggle[i].gameObject.GetComponent<ItemGradeClassSchool>()?.ShowSelected();
                }
                else
                {
                    arrToggle[i].gameObject.GetComponent<ItemGradeClassSchool>()?.ShowUnSelected();
                }
            }
        }

        private void ShowClassSelected()
        {
            Toggle[] arrToggle = _dropdownClass.GetComponentsInChildren<Toggle>(true);
            for (int i = 1; i < arrToggle.Length; i++)
            {
                if (arrToggle[i].isOn)
                {
                    arrToggle[i].gameObject.GetComponent<ItemGradeClassSchool>()?.ShowSelected();
                }
                else
                {
                    arrToggle[i].gameObject.GetComponent<ItemGradeClassSchool>()?.ShowUnSelected();
                }
            }
        }
    }

}
