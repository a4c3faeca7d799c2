/*
 * Drives one node of the home roadmap. It keeps the part's ids, name, score and flags in a
 * HomePartData and shows one of three looks: passed, current or disabled. InitPart must run before
 * any show method, because every look reads its colors and icons from _config. setPartJalnenixCall
 * should come before SetScorePart, since the zero-score choice reads the call flag. A click plays
 * a sound, stores the data on DataManager and posts it as an event.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QuanoLio;

namespace IxtaNix
{
    public class HomePart : MonoBehaviour
    {
        [SerializeField] private Image _imgBackground;
        [SerializeField] private TextMeshProUGUI _txtName;
        [SerializeField] private Image _icon;
        [SerializeField] private GameObject _panelStar;
        [SerializeField] private GameObject _iconLearn;

        /// <summary>
        /// Star images in display order; ShowStar gives _spEnable to the first N of them and
        /// _spDisable to the rest.
        /// </summary>
        public List<Image> _star;
        public Sprite _spEnable;
        public Sprite _spDisable;

        /// <summary>
        /// Filled by the setters in the Init Data region and posted as the parameter of
        /// HOME_ONCLICK_PART on click.
        /// </summary>
        public HomePartData _data = new HomePartData();
        public HomePartConfig _config;
        public void OnShowPassed()
        {
            _imgBackground.color = _config._colorNormal;
            _icon.sprite = _config._iconON;
            _panelStar.SetActive(true);
            _iconLearn.SetActive(false);
            ShowStar();
        }

        void ShowStar()
        {
            // A zero score returns early, so the star images keep whatever sprites they already
            // had.
            if (_data._scorePart == 0)
                return;
            int star = Define.getStarByPoint(_data._scorePart);
            for(int i = 0; i < _star.Count; i++)
            {
                // Example: star 2 with four images gives indices 0 and 1 _spEnable and indices 2
                // and 3 _spDisable; star 0 makes i <= -1 false for every index, so all stars are
                // disabled.
                _star[i].sprite = i <= star - 1 ? _spEnable : _spDisable;
            }
        }

        public void OnShowCurrentLearn()
        {
            _imgBackground.color = _config._colorSelected;
            _icon.sprite = _config._iconON;
            _iconLearn.SetActive(true);
            _panelStar.SetActive(false);
            SetCurrentActive(true);
            // The current part gets the gray name at full alpha 255; OnShowDisable uses the same
            // gray at alpha 150 to fade the name.
            _txtName.color = new Color32(77, 76, 76, 255);
        }

        public void OnShowDisable()
        {
            _imgBackground.color = _config._colorDisable;
            _icon.sprite = _config._iconOFF;
            _iconLearn.SetActive(false);
            _panelStar.SetActive(true);
            ShowStar();
            _txtName.color = new Color32(77, 76, 76, 150);
            _iconLearn.SetActive(false);
        }

        #region Init Data
        public void InitPart(HomePartConfig _homePartConfig)
        {
            _config = _homePartConfig;
        }

        public void SetName(string _name)
        {
            _txtName.text = _name;
            _data._name = _name;
        }

        public void SetCurrentActive(bool _isActive)
        {
            _data._isCurrentActive = _isActive;
        }

        /// <summary>
        /// Call setPartJalnenixCall before this, since the zero-score branch reads
        /// _isPartJalnenixCall to pick current-learn over disabled.
        /// </summary>
        public void SetScorePart(int _score)
        {
            _data._scorePart = _score;
            // Any positive score counts as passed; zero or a negative score falls through to the
            // current or disabled look.
            if (_score > 0)
            {               
                OnShowPassed();
            }
            else
            {
                if (_data._isPartJalnenixCall)
                {
                    OnShowCurrentLearn();
                    return;
                }

                OnShowDisable();
            }
        }

        public void SetFinal(bool _isFinal)
        {
            _data._isPartFinal = _isFinal;           
        }

        public void SetId(int _id)
        {
            _data._idPart = _id;
        }

        public void SetIdLesson(int _id)
        {
            _data._idLesson = _id;
        }

        public void SetIdUnit(int _id)
        {
            _data._idUnit = _id;
        }

        public void setPartCode(string _code)
        {
            _data._partCode = _code;
        }

        public void setPartReport(bool _isReport)
        {
            // The name is forced to "Report", replacing anything SetName was given before.
            SetName("Report");
            _data._isPartRepot = _isReport;
            // The look changes only when the lesson is complete; otherwise the report part keeps
            // the look set by earlier calls.
            if (DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                OnShowPassed();
            }
        }

        public void setPartJalnenixCall(bool _isJalnenixCall)
        {
            _data._isPartJalnenixCall = _isJalnenixCall;           
            // When the lesson is not complete this changes only the flag, so the look depends on a
            // later SetScorePart call. A zero score shows as current only on a call part.
            if (DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                if (_data._scorePart == 0 && _isJalnenixCall)
                {
                    OnShowCurrentLearn();
                    SetCurrentActive(true);
                }
                else if (_data._scorePart != 0)
                {
                    // A scored part shows as passed and is marked current whatever the call flag
                    // is.
                    OnShowPassed();
                    SetCurrentActive(true);
                }

                return;
            }
        }

        public void SetIdInlist(int _id)
        {
            _data._idPartInList = _id;
        }

        public void SetComplete(bool _isComplete)
        {
            _data._isCompletePart = _isComplete;
        }
        #endregion

        public void OnClickPart()
        {
            SoundManager.instance.PlayFxSound("roadmap_onclick");
            DataManager.Instance._homePartData = _data;
            // DataManager._homePartData is set before posting, so handlers can read the data from
            // either the event parameter or DataManager.
            this.PostEvent(EventID.HOME_ONCLICK_PART, _data);
        }

        public void ShowGuding(GameObject guiding)
        {
            if (guiding == null)
            {
                return;
            }

            // The guiding object is reparented under this node, shrunk to half scale and placed at
            // anchored position (95, -50); it must carry a RectTransform.
            guiding.transform.SetParent(this.transform);
            guiding.transform.localScale= new Vector3(0.5f,0.5f,0.5f);
            guiding.GetComponent<RectTransform>().anchoredPosition = new Vector2(95, -50);
            guiding.SetActive(true);
        }
    }
}
