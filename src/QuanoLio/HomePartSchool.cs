using QuanoLio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuanoLio
{
    /// <summary>
    /// One node on the lesson roadmap. Its look is picked by SetScorePart, setPartReport and
    /// setPartJalnenixCall; _data is what a click hands on.
    /// </summary>
    public class HomePartSchool : MonoBehaviour
    {
        [SerializeField] private Image _imgBackground;
        [SerializeField] private TextMeshProUGUI _txtName;
        [SerializeField] private Image _icon;
        [SerializeField] private GameObject _iconLearn;
        public HomePartConfig _config;
        public HomePartData _data = new HomePartData();

        public void OnShowPassed()
        {
            _imgBackground.color = _config._colorNormal;
            _icon.sprite = _config._iconON;
            _iconLearn.SetActive(false);
        }

        public void OnShowCurrentLearn()
        {
            _imgBackground.color = _config._colorSelected;
            _icon.sprite = _config._iconON;
            _iconLearn.SetActive(true);
            SetCurrentActive(true);
            // Alpha 255 here against 150 in OnShowDisable is what tells the current part from a
            // locked one.
            _txtName.color = new Color32(77,76,76,255);
            SetCurrentActive(true);
        }

        public void OnShowDisable()
        {
            _imgBackground.color = _config._colorDisable;
            _icon.sprite = _config._iconOFF;
            _iconLearn.SetActive(false);
            _txtName.color = new Color32(77,76,76,150);
            _iconLearn.SetActive(false);
        }

        public void InitPart(HomePartConfig  _homePartConfig)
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
        /// A score above zero always wins and shows the part as passed. Otherwise the part counts
        /// as current only when it is flagged as a jalnenix call, so set that flag before the
        /// score.
        /// </summary>
        public void SetScorePart(int _score)
        {
            _data._scorePart = _score;
            if(_score > 0)
            {
                OnShowPassed();
                return;
            }
            if(_data._isPartJalnenixCall)
            {
                OnShowCurrentLearn();
            }
            else
            {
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
        /// <summary>
        /// The label is always replaced with "Report", whatever name was set earlier.
        /// </summary>
        public void setPartReport(bool _isReport)
        {
            SetName("Report");
            _data._isPartRepot = _isReport;
            // Only a completed lesson changes the look. Otherwise the part keeps whatever state
            // the score gave it.
            if(DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                SetCurrentActive(true);
                OnShowPassed();
            }
        }

        public void setPartJalnenixCall(bool _isJalnenixCall)
        {
            _data._isPartJalnenixCall =  _isJalnenixCall;
            // When the lesson is complete, the score read here is the one already stored, so
            // SetScorePart must run first for passed to show. A zero score shows as current only
            // on a call part; any other keeps the look SetScorePart gave it.
            if(DataManager.Instance.jalnenixKeyBool.isLessonComplete)
            {
                if(_data._scorePart == 0 && _isJalnenixCall)
                {
                    OnShowCurrentLearn();
                    SetCurrentActive(true);
                }
                else if(_data._scorePart != 0)
                {
                    OnShowPassed();
                    SetCurrentActive(true);
                }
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

        /// <summary>
        /// Practice and WrapUp turn on the in-game progress display, and every other type turns it
        /// off. The data is stored on DataManager before the event is posted so listeners can read
        /// it.
        /// </summary>
        public void OnClickPart()
        {
            if(_config._partType == PART_TYPE.Practice || _config._partType == PART_TYPE.WrapUp)
            {
                DataManager.Instance.quanoLioConfig._isShowProgressGame = true;
            }
            else
            {
                DataManager.Instance.quanoLioConfig._isShowProgressGame = false;
            }
            SoundManager.instance.PlayFxSound("roadmap_onclick");
            DataManager.Instance._homePartData = _data;
            this.PostEvent(EventID.HOME_ONCLICK_PART, _data);
        }

        /// <summary>
        /// Parents the guide under this part at half scale, offset by (170, -50) from its anchor. A
        /// null guide is ignored.
        /// </summary>
        public void ShowGuding(GameObject guiding)
        {
            if (guiding == null)
                return;
            guiding.transform.SetParent(transform);
            guiding.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            guiding.GetComponent<RectTransform>().anchoredPosition = new Vector2(170, -50);
            guiding.SetActive(true);
        }

    }
}
