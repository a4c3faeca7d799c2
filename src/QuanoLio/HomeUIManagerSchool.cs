/*
 * Drives the home screen's panels and popups entirely through dispatcher events. Start registers
 * one handler per EventID; each handler casts the posted object and then toggles a scene panel or
 * instantiates a prefab under a popup or home transform. Registration goes through a private
 * wrapper that also records every handler in _listeners, and OnDestroy walks that record to
 * unregister. DataManager and APIRequest supply the level, title, lesson image and a one-shot flag
 * that skips the part-loading delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Security.Cryptography;
using UnityEngine.UI;

namespace QuanoLio
{
    public class HomeUIManagerSchool : MonoBehaviour
    {
        [SerializeField] private GameObject _panelHome;
        [SerializeField] private GameObject _panelTop;
        [SerializeField] private GameObject _panelPart;
        [SerializeField] private GameObject _bottomMenu;
        [SerializeField] private GameObject _panelLoading;
        [SerializeField] private GameObject _blockInput;
        [SerializeField] private GameObject _panelDownload;
        [SerializeField] private GameObject _panelReport;
        [SerializeField] private GameObject _panelVoteEnergy;
        [SerializeField] private GameObject _panelEndLevelTotal;
        [SerializeField] private GameObject _panelToday;
        [SerializeField] private Transform _canvasPopup;
        [SerializeField] private Transform _canvasNotSafePopup;
        [SerializeField] private Transform _transHome;
        [SerializeField] private TMP_Text _txtTitle;
        [SerializeField] private TMP_Text _txtLevel;
        [SerializeField] private GameObject _bottomFakePC;
        [SerializeField] private VerticalLayoutGroup _verticalPanelHome;
        [SerializeField] private VerticalLayoutGroup _verticalPanelPart;
        [SerializeField] private ScrollRect _scrollRect;
        [Header("Home Part")]
        [SerializeField] private Image _imgLessonPart;
        [SerializeField] private TextMeshProUGUI _txtLessonNum;
        [SerializeField] private TextMeshProUGUI _txtLessonName;
        [Header("Popup Normal")]
        [SerializeField] private GameObject _popupNetworkError;
        [SerializeField] private GameObject _popupLearnGuide;
        
        #region monobehaipur

        public void Start()
        {
            RegisterCallBack();
        }

        /// <summary>
        /// Removes this screen's listeners, so an event posted after the screen is gone reaches
        /// none of its handlers, and clears the references.
        /// </summary>
        private void OnDestroy()
        {
            if (EventDispatcher.Instance != null)
            {
                foreach (var _listener in _listeners)
                {
                    EventDispatcher.Instance.RemoveListener(_listener.Key, _listener.Value);
                }
            }
            _bottomMenu = null;
            _panelLoading = null;
            _panelVoteEnergy = null;
            _popupLearnGuide = null;
            _popupNetworkError = null;
            _panelReport = null;
        }

        #endregion

        #region lister

        /// <summary>
        /// Keyed by EventID, so registering the same ID again overwrites the kept entry and
        /// OnDestroy then removes only the latest callback.
        /// </summary>
        private readonly Dictionary<EventID, System.Action<object>> _listeners = new Dictionary<EventID, System.Action<object>>();

        /// <summary>
        /// Registers on the dispatcher as the extension does and keeps the listener for OnDestroy;
        /// as a member it is the one this.RegisterListener calls here.
        /// </summary>
        private void RegisterListener(EventID eventID, System.Action<object> callback)
        {
            // Stored before registering so that every handler added here has a matching entry for
            // OnDestroy to remove.
            _listeners[eventID] = callback;
            EventDispatcherExtension.RegisterListener(this, eventID, callback);
        }

        private void RegisterCallBack()
        {
            // The loading panel is turned on before any listener exists, so it covers the home
            // screen until a later event hides it.
            ShowLoadingAll(true);
            // These handlers unbox the parameter to bool. A poster that sends another type, or
            // null, makes the cast throw inside the handler.
            this.RegisterListener(EventID.HOME_LOADING_PROFILE_SUCCESS, (param) => CheckLoadingProfileSuccess((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_HOME, (param) => OnHomeShowHome((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_BLOCK_INPUT, (param) => ShowBlockInput((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_PART, (param) => OnHomeShowPart((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_INFO_PART, (param) => ShowInfoPart((LessonInfoSchool)param) );
            this.RegisterListener(EventID.SHOW_LOADING_CIRCLE, (param) => ShowLoadingCircle((bool)param));
            this.RegisterListener(EventID.SHOW_LOADING_ALL, (param) => ShowLoadingAll((bool)param));
            this.RegisterListener(EventID.SHOW_BOTTOM_MENU, (param) => OnShowBottomMenu((bool)param));
            // From here on the handlers ignore the posted parameter, so any value, including null,
            // works.
            this.RegisterListener(EventID.HOME_SHOW_LEARN_GUIDE, (param) => ShowPopupLearnGuide());
            this.RegisterListener(EventID.HOME_SHOW_END_LEVEL_TOTAL, (param) => ShowPanelEndLevelTotal());
            this.RegisterListener(EventID.HOME_SHOW_TODAY_LEARN, (param) => ShowPanelTodayLearn());
            this.RegisterListener(EventID.HOME_SHOW_DOWNLOAD, (param) => ShowPanelDownload());
            this.RegisterListener(EventID.HOME_SHOW_REPORT, (param) => ShowPanelReport());
            this.RegisterListener(EventID.SHOW_NETWORK_DISCONNECT, (param) => ShowNetworkError());
            this.RegisterListener(EventID.HOME_SHOW_VOTE_ENERGY, (param) => ShowPanelVoteEnergy());
        }
        

        private void ShowInfoLevel()
        {
            _txtLevel.text = "Level " + DataManager.Instance.jalnenixKeyInt.level;
            // When profile data is loaded, the title is the user's current school class; otherwise
            // it falls back to the fixed text "QuanoLio".
            if(APIRequest.instance.profileUser.data != null)
            {
                _txtTitle.text = APIRequest.instance.profileUser.data.schoolInfo.school_current_class;
            }
            else
            {
                _txtTitle.text = "QuanoLio";
            }
        }
        #endregion

        #region show UI

        /// <summary>
        /// True shows the home panel and fills in the level and title. False only hides the loading
        /// panel and leaves the home panel as it was.
        /// </summary>
        private void CheckLoadingProfileSuccess(bool _isDone)
        {
            if(_isDone)
            {
                _panelHome.SetActive(true);
                ShowInfoLevel();
            }
            else
            {
                _panelLoading.SetActive(false);
            }
        }

        private void ShowNetworkError()
        {
            // Instantiates on every event, so repeated disconnect events stack separate popup
            // copies under _canvasPopup.
            Instantiate(_popupNetworkError, _canvasPopup);
        }

        private void ShowLoadingAll(bool _isShow)
        {
            if (_panelLoading)
            {
                _panelLoading.SetActive(_isShow);
            }
        }

        /// <summary>
        /// The waiting circle is created under _canvasPopup, so it appears above the popup layer
        /// while shown.
        /// </summary>
        private void ShowLoadingCircle(bool _isShow)
        {
            if(_isShow)
                WaitingCycle.WaitingForResponse(_canvasPopup);
            else
                WaitingCycle.HideCycle();
        }

        /// <summary>
        /// On PC the fake bottom bar follows the real menu. If _bottomMenu is missing, neither bar
        /// changes.
        /// </summary>
        private void OnShowBottomMenu(bool _isShow)
        {
            if (_bottomMenu)
            {
                _bottomMenu.SetActive(_isShow);
                if (Define.isPC())
                {
                    _bottomFakePC.SetActive(_isShow);
                }
            }
        }

        /// <summary>
        /// Uses the sprite carried in the lesson info when there is one. Otherwise it loads an
        /// image from DataManager's current lesson URL and path rather than from the passed info,
        /// so that current lesson must already be set.
        /// </summary>
        private void ShowInfoPart(LessonInfoSchool _lessonInfo)
        {
            if(_lessonInfo._imgLesson != null)
            {
                _imgLessonPart.sprite = _lessonInfo._imgLesson;
            }
            else
            {
                DEFINESchool.LoadImage(DataManager.Instance._homeLessonCurrentSchool._urlImg, _imgLessonPart, DataManager.Instance._homeLessonCurrentSchool._path);
            }
            _txtLessonNum.text = "Lesson" + " " + _lessonInfo._positionLesson;
            _txtLessonName.text = _lessonInfo._nameVI;
        }

        /// <summary>
        /// There are two ways to show the part panel. Normally a waiting circle runs for
        /// DEFINESchool.TIME_LOADING, then the top panel is swapped for the part panel and the
        /// download panel and bottom menu are hidden. If isIgnoreLoadingCircle is set, the swap
        /// happens at once and the flag is cleared, so it skips the delay for one show only.
        /// </summary>
        private void OnHomeShowPart(bool _isShow)
        {
            if (_panelPart)
            {
                if (_isShow)
                {
                    if (Define.isPC())
                    {
                        _bottomFakePC.SetActive(false);
                    }
                    if(!DataManager.Instance.quanoLioConfig.isIgnoreLoadingCircle)
                    {
                        WaitingCycle.WaitingForResponse(_canvasPopup);
                        TaskUtil.Delay(this, () =>
                        {
                            _panelTop.SetActive(false);
                            _panelPart.SetActive(true);
                            _panelDownload.SetActive(false);
                            WaitingCycle.HideCycle();
                            OnShowBottomMenu(false);
                        }, DEFINESchool.TIME_LOADING);
                    }
                    else
                    {
                        // Reset before switching, so the next show of the part panel goes back to
                        // the delayed path.
                        DataManager.Instance.quanoLioConfig.isIgnoreLoadingCircle = false;
                        _panelTop.SetActive(false);
                        _panelPart.SetActive(true);
                        OnShowBottomMenu(false);
                    }
                }
                else
                {
                    _panelPart.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hiding the home panel leaves _panelTop as it is. On PC the fake bottom bar is turned on
        /// both when showing and when hiding home.
        /// </summary>
        private void OnHomeShowHome(bool _isShow)
        {
            if (_panelHome)
            {
                _panelHome.SetActive(_isShow);
                if(_isShow)
                {
                    _panelTop.SetActive(true);
                }
                if (Define.isPC())
                {
                    _bottomFakePC.SetActive(true);
                }
            }
        }

        private void ShowBlockInput(bool _isShow)
        {
            if (_blockInput)
            {
                _blockInput.SetActive(_isShow);
            }
        }

        private void ShowPopupLearnGuide()
        {
            if (_popupLearnGuide)
            {
                Instantiate(_popupLearnGuide, _canvasPopup);
            }
        }

        /// <summary>
        /// Vertical scrolling of the home scroll view is switched off when the panel is added;
        /// nothing in this class turns it back on.
        /// </summary>
        private void ShowPanelEndLevelTotal()
        {
            if (_panelEndLevelTotal)
            {
                Instantiate(_panelEndLevelTotal, _transHome);
                _scrollRect.vertical = false;
            }
        }

        private void ShowPanelTodayLearn()
        {
            if (_panelToday)
            {
                Instantiate(_panelToday, _transHome);
            }
        }

        /// <summary>
        /// The download panel is a scene object that is toggled rather than instantiated. The
        /// delayed branch of OnHomeShowPart hides it again.
        /// </summary>
        private void ShowPanelDownload()
        {
            if (_panelDownload)
            {
                _panelDownload.SetActive(true);
            }
        }

        /// <summary>
        /// Each report event adds a fresh report popup under _canvasPopup.
        /// </summary>
        private void ShowPanelReport()
        {
            if (_panelReport)
            {
                Instantiate(_panelReport, _canvasPopup);
            }
        }

        private void ShowPanelVoteEnergy()
        {
            if (_panelVoteEnergy)
            {
                Instantiate(_panelVoteEnergy, _canvasPopup);
            }
        }


        #endregion
    }


}
