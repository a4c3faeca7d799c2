/*
 * Runs the home screen's panels and popups from events. Start shows the loading panel and
 * registers one listener per EventID; most handlers toggle panels or instantiate a popup prefab,
 * under _canvasPopup or, for the full popup, _canvasNotSafePopup. The home panel stays hidden
 * until HOME_LOADING_PROFILE_SUCCESS arrives, which then opens home and checks the holiday event,
 * or shows a network error. Showing home or shop hides the other panels, while category and
 * account load other scenes. Several popups pick a flash-sale variant when Flashsale.isON is true,
 * and the holiday popups use PlayerPrefs date keys to open at most once a day each.
 */
using System.Collections.Generic;
using Aladdin.Extension;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IxtaNix
{
    public class HomeUIManager : MonoBehaviour
    {
        [SerializeField] private GameObject _panelHome;        
        [SerializeField] private GameObject _panelTop;
        [SerializeField] private GameObject _panelShop;
        [SerializeField] private GameObject _panelCategory;
        [SerializeField] private GameObject _panelPart;
        [SerializeField] private GameObject _bottomMenu;
        [SerializeField] private GameObject _panelLoading;
        [SerializeField] private GameObject _blockInput;
        [SerializeField] private GameObject _panelReport;
        [SerializeField] private GameObject _panelReportFinal;
        [SerializeField] private Transform _transContent;
        [SerializeField] private BannerSwipeController _bannerSwipe;
        [SerializeField] private GameObject _bannerSmall;
        [SerializeField] private GameObject _bannerBig;

        [SerializeField] private Transform _canvasPopup;
        [SerializeField] private Transform _canvasNotSafePopup;


        [SerializeField] private TMP_Text _txtTitle;
        [SerializeField] private TMP_Text _txtLevel;

        [SerializeField] private RectTransform _rectAlertShop;// update cho PC
        [SerializeField] private RectTransform _rectAlertCategory;// update cho PC

        [SerializeField] private VerticalLayoutGroup _verticalPanelHome;// update cho PC
        [SerializeField] private VerticalLayoutGroup _verticalPanelPart;// update cho PC

        [SerializeField] private GameObject _bottomFakePC;// update cho PC

        /// <summary>
        /// Objects near the top of home that ShowListUI switches on; VIP class or review mode picks
        /// _UIListVip, otherwise _UIListsFree is used. Null entries are skipped.
        /// </summary>
        [SerializeField] private List<GameObject> _UIListsFree;
        [SerializeField] private List<GameObject> _UIListVip;

        #region Gift
        [Header("Gift")]
        [SerializeField] private GameObject _giftHome;
        [SerializeField] private GameObject _giftPart;
        [SerializeField] private GameObject _spinBox;
        #endregion

        #region HomePart
        [Header("Home Part")]
        [SerializeField] private Image _imgLessonPart;
        [SerializeField] private TextMeshProUGUI _txtNamePart;
        [SerializeField] private TextMeshProUGUI _txtDescriptions;
        #endregion

        #region List Popup
        [Header("Popup Normal")]
        [SerializeField] private GameObject _popupFull;
        [SerializeField] private GameObject _popupCompletePrvious;
        [SerializeField] private GameObject _popupOpenVip;
        [SerializeField] private GameObject _popupKeepUserReport;
        [SerializeField] private GameObject _popupNetworkError;
        [SerializeField] private GameObject _popupBGV;
        [SerializeField] private GameObject _popupLearnAgain;

        [Header("Popup FlashSale")]
        [SerializeField] private GameObject _popupFullFlashSale;
        [SerializeField] private GameObject _popupUnlockFlashSale;
        [SerializeField] private GameObject _popupKeepUserReportFlashSale;
        [SerializeField] private GameObject _popupLearnAgainFlashSale;

        #endregion

        #region Audio
        [Header("Audio")]
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _clipIntroFirst;

        #endregion

        #region Event Holiday 2025
        [Header("Event Holiday 2025")]
        [SerializeField] private GameObject _btnHoliday;
        [SerializeField] private GameObject _holidayEventPopup;
        #endregion

        /// <summary>
        /// Start only registers listeners; the home panel stays hidden until a profile result
        /// arrives by event.
        /// </summary>
        public void Start()
        {
            RegisterCallBack();
        }

        private void OnDestroy()
        {

            _UIListsFree.Clear();
            _UIListVip.Clear();
            _bottomMenu = null;
            _panelLoading = null;
            _panelReport = null;
            _panelReportFinal = null;
            _popupCompletePrvious = null;
            _popupNetworkError = null;
            _bannerSmall = null;
            _bannerBig = null;
            _bannerSwipe = null;
            _popupFull = null;
            _popupCompletePrvious = null;
            _popupOpenVip = null;
            _popupKeepUserReport = null;
            _popupBGV = null;
            _holidayEventPopup = null;
            _popupLearnAgain = null;
            _popupFullFlashSale = null;
            _popupUnlockFlashSale = null;
            _popupKeepUserReportFlashSale = null;
            _popupLearnAgainFlashSale = null;
        }

        private void RegisterCallBack()
        {
            // The full loading panel goes up before any listener exists. It covers the screen
            // until the profile result arrives or SHOW_LOADING_ALL hides it.
            ShowLoadingAll(true);
            // Each handler casts its parameter directly. Bool events must be posted with a bool,
            // and HOME_SHOW_INFO_PART and HOME_BANNER_REGISTER with their matching types, or the
            // cast throws inside the handler.
            this.RegisterListener(EventID.HOME_LOADING_PROFILE_SUCCESS, (param) => CheckLoadingProfileSuccess((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_INFO_LEVEL, (param) => ShowInfoLevel());
            this.RegisterListener(EventID.HOME_SHOW_HOME, (param) => OnHomeShowHome((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_SHOP, (param) => OnHomeShowShop((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_CATEGORY, (param) => OnHomeShowCategory((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_ACCOUNT, (param) => OnHomeShowAccount((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_REPORT, (param) => OnHomeShowReport((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_REPORT_FINAL, (param) => OnHomeShowReportFinal((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_BGV, (param) => ShowBGV());
            this.RegisterListener(EventID.HOME_SHOW_GIFT, (param) => ShowGift());
            this.RegisterListener(EventID.HOME_SHOW_SPIN_BOX, (param) => ShowSpinBox());
            this.RegisterListener(EventID.HOME_SHOW_COMPLETED_PART_HOLIDAY, (param) => ShowCompletedPartHolidayPopup());
            this.RegisterListener(EventID.HOME_SHOW_BLOCK_INPUT, (param) => ShowBlockInput((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_BANNER_SMALL, (param) => ShowBannerSmall());
            this.RegisterListener(EventID.HOME_SHOW_BANNER_BIG, (param) => ShowBannerBig());
            this.RegisterListener(EventID.HOME_SHOW_TOP_UI, (param) => ShowListUI().Forget());
            this.RegisterListener(EventID.HOME_SHOW_PART, (param) => OnHomeShowPart((bool)param));
            this.RegisterListener(EventID.HOME_SHOW_INFO_PART, (param) => ShowInfoPart((LessonInfo)param));
            this.RegisterListener(EventID.HOME_SHOW_POPUP_FULL, (param) => ShowPopupFull());
            
            this.RegisterListener(EventID.SHOW_LOADING_CIRCLE, (param) => ShowLoadingCircle((bool)param));
            this.RegisterListener(EventID.SHOW_LOADING_ALL, (param) => ShowLoadingAll((bool)param));
            this.RegisterListener(EventID.SHOW_BOTTOM_MENU, (param) => OnShowBottomMenu((bool)param));
            this.RegisterListener(EventID.SHOW_COMPLETE_PREVIOUS, (param) => ShowPopupCompletePrevious());
            this.RegisterListener(EventID.SHOW_OPEN_VIP, (param) => ShowPopupOpenVip());
            this.RegisterListener(EventID.SHOW_LEARN_AGAIN, (param) => ShowPopupLearnAgain());
            this.RegisterListener(EventID.SHOW_NETWORK_DISCONNECT, (param) => ShowNetworkError());

            this.RegisterListener(EventID.HOME_BANNER_REGISTER, (param) => RegisterBanner((BannerSwipeController)param));
            this.RegisterListener(EventID.HOME_BANNER_TOP_PAUSE, (param) => OnPauseBanner((bool)param));
            this.RegisterListener(EventID.HOME_PLAYINTRO, (param) => PlayIntro());
            this.RegisterListener(EventID.REPORT_SHOW_KEEP_USER, (param) => ShowKeepUserLessonReport());
            // On PC, once at start, a fake bottom bar is shown and the shop and category alerts
            // move up 50 units. The home layout gets bottom padding 250 and the part layout 120.
            if (Define.isPC())
            {
                _bottomFakePC.SetActive(true);
                _rectAlertShop.anchoredPosition = new Vector2(_rectAlertShop.anchoredPosition.x, _rectAlertShop.anchoredPosition.y + 50);
                _rectAlertCategory.anchoredPosition = new Vector2(_rectAlertCategory.anchoredPosition.x, _rectAlertCategory.anchoredPosition.y + 50);
                _verticalPanelHome.padding.bottom = 250;
                _verticalPanelPart.padding.bottom = 120;
            }
        }

        private void ShowSpinBox()
        {
            // Each call adds a new spin box under the popup canvas; this method never removes an
            // earlier one.
            Instantiate(_spinBox, _canvasPopup.transform);
        }

        private void ShowGift()
        {
            // Review mode leaves both gift objects in whatever state they already have.
            if (DataManager.Instance.ixtaNixConfig.isReview)
                return;
            // A VIP class hides both gifts. Otherwise the home gift shows, and the part gift shows
            // only when DEFINE.isCompleteL1ByMKT returns true.
            if (Define.isVipClass())
            {
                _giftHome.SetActive(false);
                _giftPart.SetActive(false);
            }
            else
            {
                _giftHome.SetActive(true);
                if (!DEFINE.isCompleteL1ByMKT())
                {
                    _giftPart.SetActive(false);
                }
                else
                {
                    _giftPart.SetActive(true);
                }
            }

        }

        private void PlayIntro()
        {
            _audioSource.clip = _clipIntroFirst;
            _audioSource.Play();
        }

        private void ShowBGV()
        {
            // HOME_CANCEL_ALL_CORORINE is posted before the popup is created, so its listeners run
            // first.
            EventDispatcherExtension.PostEvent(this, EventID.HOME_CANCEL_ALL_CORORINE);
            Instantiate(_popupBGV, _canvasPopup.transform);
        }

        private void ShowInfoLevel()
        {
            int idLevel = DataManager.Instance.getIdLevel();
            // The selected unit name is used when set; a null or empty selected name falls back to
            // currentUnitName.
            string strUnit = string.IsNullOrEmpty(DataManager.Instance.ixtaNixConfig.currentUnitNameSelected) ? DataManager.Instance.ixtaNixConfig.currentUnitName : DataManager.Instance.ixtaNixConfig.currentUnitNameSelected;
            // A currentLevelSelected of 0 uses week; any other value uses weekSelected. Example:
            // week 3 and unit name U with nothing selected give the title "WEEK 3 - U".
            int weekCunt = DataManager.Instance.ixtaNixConfig.currentLevelSelected == 0 ? DataManager.Instance.ixtaNixConfig.week : DataManager.Instance.ixtaNixConfig.weekSelected;
            string strWeek = "WEEK " + weekCunt.ToString();
            // The label shows the level from Define.getLevelByLevelId, not the raw id.
            _txtLevel.text = "Level " + Define.getLevelByLevelId(idLevel).ToString();
            _txtTitle.text = strWeek + " - " + strUnit;
            if (DataManager.Instance.ixtaNixConfig.isReview)
            {
                _panelTop.SetActive(false);
            }
        }

        private void CheckLoadingProfileSuccess(bool _isDone)
        {
            // On success the home panel appears and the holiday data is fetched before
            // ShowUIHoliday checks it. This branch leaves _panelLoading as it is.
            if (_isDone)
            {
                _panelHome.SetActive(true);
                Tet2024EventManager.FetchTet2024EventData();
                ShowUIHoliday();
            }
            else
            {
                // On failure the loading panel is hidden and a network error popup is added.
                _panelLoading.SetActive(false);
                ShowNetworkError();
            }
        }

        private void ShowLoadingAll(bool _isShow)
        {
            // The check skips the call once OnDestroy has cleared _panelLoading; Unity's bool
            // conversion also reads a destroyed object as false.
            if (_panelLoading)
            {
                _panelLoading.SetActive(_isShow);
            }
        }

        private void ShowLoadingCircle(bool _isShow)
        {
            if (_isShow)
            {
                // The spinner is shown with the popup canvas as its target; HideCycle takes no
                // target.
                WaitingCycle.WaitingForResponse(_canvasPopup);
            }
            else
            {
                WaitingCycle.HideCycle();
            }
        }

        private void RegisterBanner(BannerSwipeController _banner)
        {
            // Registering again replaces the controller, so pause and resume act on the last one
            // registered.
            _bannerSwipe = _banner;
        }

        private void OnPauseBanner(bool _isPause)
        {
            // Without a registered banner, pause and resume do nothing.
            if (_bannerSwipe == null)
                return;
            if (_isPause)
            {
                _bannerSwipe.OnPauseBanner();
            }
            else
            {
                _bannerSwipe.OnResumeBanner();
            }
        }

        private void OnShowBottomMenu(bool _isShow)
        {
            if (_bottomMenu)
            {
                _bottomMenu.SetActive(_isShow);
            }
        }

        private void ShowInfoPart(LessonInfo _lessonInfo)
        {
            // A sprite already on the LessonInfo is used directly. Otherwise the image loads from
            // DataManager._homeLessonCurrent's URL and path, not from the LessonInfo passed in.
            if (_lessonInfo._imgLesson != null)
            {
                _imgLessonPart.sprite = _lessonInfo._imgLesson;
            }
            else
            {
                DEFINE.LoadImage(DataManager.Instance._homeLessonCurrent._urlImg, _imgLessonPart, DataManager.Instance._homeLessonCurrent._path);
            }
            _txtNamePart.text = _lessonInfo._nameEn;
            _txtDescriptions.text = _lessonInfo._descriptions;
        }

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
                    // Normally the part panel opens after a spinner and a DEFINE.TIME_LOADING
                    // delay. isIgnoreLoadingCircle skips both for one opening and is reset to
                    // false, so the next opening waits again.
                    if (!DataManager.Instance.ixtaNixConfig.isIgnoreLoadingCircle)
                    {
                        WaitingCycle.WaitingForResponse(_canvasPopup);
                        // When the delay ends, the callback hides the top panel, spinner, bottom
                        // menu and holiday button and shows the part panel.
                        TaskUtil.Delay(this, () =>
                        {
                            _panelTop.SetActive(false);
                            _panelPart.SetActive(true);
                            WaitingCycle.HideCycle();
                            OnShowBottomMenu(false);
                            _btnHoliday.SetActive(false); // Hidden Lucky Holiday Button
				        }, DEFINE.TIME_LOADING);
                    }
                    else
                    {
                        DataManager.Instance.ixtaNixConfig.isIgnoreLoadingCircle = false;
                        _panelTop.SetActive(false);
                        _panelPart.SetActive(true);
                        _btnHoliday.SetActive(false); // Hidden Lucky Holiday Button
				        OnShowBottomMenu(false);
                    }                                        
                }
                else
                {
                    // Hiding the part panel does not bring back the top panel, bottom menu or
                    // holiday button.
                    _panelPart.SetActive(false);
                }
            }
        }

        private void OnHomeShowHome(bool _isShow)
        {
            if (_panelHome)
            {
                _panelHome.SetActive(_isShow);
                if (_isShow)
                {
                    if (DataManager.Instance.ixtaNixConfig.isReview)
                    {
                        // In review mode offsetMax is zeroed, pulling the home panel's top-right
                        // corner to its anchors where the hidden top panel would sit.
                        _panelHome.GetComponent<RectTransform>().offsetMax = new Vector2(0,0);
                    }
                    // Showing home hides the category, shop and part panels.
                    _panelCategory.SetActive(false);
                    _panelShop.SetActive(false);
                    _panelPart.SetActive(false);
                    if (DataManager.Instance.ixtaNixConfig.isReview)
                    {
                        _panelTop.SetActive(false);
                    }
                    else _panelTop.SetActive(true);
                    if (Define.isPC())
                    {
                        _bottomFakePC.SetActive(true);
                    }

                    // The holiday button follows Tet2024EventManager.MIsEventAvalable each time
                    // home is shown.
                    if (Tet2024EventManager.MIsEventAvalable)
                    {
                        _btnHoliday.SetActive(true);
                    }
                    else _btnHoliday.SetActive(false);
                }
                else
                {
                    // Hiding home only sets the top panel to match review mode; other panels wait
                    // for the next event.
                    if (DataManager.Instance.ixtaNixConfig.isReview)
                    {
                        _panelTop.SetActive(false);
                    }
                    else _panelTop.SetActive(true);
                }
                
            }
        }

        private void OnHomeShowShop(bool _isShow)
        {
            if (_panelShop)
            {
                _panelShop.SetActive(_isShow);
                // Opening the shop hides the top, home, category and part panels and the holiday
                // button.
                if (_isShow)
                {                    
                    _panelTop.SetActive(false);
                    _panelHome.SetActive(false);
                    _panelCategory.SetActive(false);
                    _panelPart.SetActive(false);
                    _btnHoliday.SetActive(false);
                }
                else
                {
                    // Closing the shop brings back the top panel outside review mode, but does not
                    // show the home panel again.
                    if (DataManager.Instance.ixtaNixConfig.isReview)
                    {
                        _panelTop.SetActive(false);
                    }
                    else _panelTop.SetActive(true);
                }               
            }
        }

        private void OnHomeShowCategory(bool _isShow)
        {
            // Category and account open separate scenes, so false is ignored. The account scene
            // loads only after a spinner and the DEFINE.TIME_LOADING delay.
            if (_isShow)
            {
                DEFINE.LoadScene(DEFINE.SCENE_CATEGORIES);
            }
        }

        private void OnHomeShowAccount(bool _isShow)
        {
            if (_isShow)
            {
                WaitingCycle.WaitingForResponse(_canvasPopup);
                TaskUtil.Delay(this, () =>
                {
                    DEFINE.LoadScene(DEFINE.SCENE_HOME_ACCOUNT);
                }, DEFINE.TIME_LOADING);
            }
        }

        private void OnHomeShowReport(bool _isShow)
        {
            // A fresh report panel is instantiated under the popup canvas on each true; false does
            // not close an existing one.
            if (_panelReport)
            {
                if (_isShow)
                {
                    Instantiate(_panelReport, _canvasPopup);
                }                
            }
        }

        private void OnHomeShowReportFinal(bool _isShow)
        {
            if (_panelReportFinal)
            {
                if (_isShow)
                {
                    Instantiate(_panelReportFinal, _canvasPopup);
                }                
            }
        }

        private void ShowPopupLearnAgain()
        {
            // Flashsale.isON picks the prefab variant; the open-VIP, full and keep-user popups
            // make the same choice.
            if (Flashsale.isON())
                Instantiate(_popupLearnAgainFlashSale, _canvasPopup);
            else
                Instantiate(_popupLearnAgain, _canvasPopup);
        }

        private void ShowPopupCompletePrevious()
        {
            Instantiate(_popupCompletePrvious, _canvasPopup);
        }

        private void ShowPopupOpenVip()
        {            
            if (Flashsale.isON())
                Instantiate(_popupUnlockFlashSale, _canvasPopup);
            else
                Instantiate(_popupOpenVip, _canvasPopup);
        }

        /// <summary>
        /// Unlike the other popups, the full popup goes under _canvasNotSafePopup, and this method
        /// is public.
        /// </summary>
        public void ShowPopupFull()
        {            
            if (Flashsale.isON())
                Instantiate(_popupFullFlashSale, _canvasNotSafePopup);
            else
                Instantiate(_popupFull, _canvasNotSafePopup);
        }

        private void ShowNetworkError()
        {
            Instantiate(_popupNetworkError, _canvasPopup);
        }

        private void ShowBlockInput(bool _isShow)
        {
            if (_blockInput)
            {
                _blockInput.SetActive(_isShow);
            }
        }

        private void ShowBannerSmall()
        {
            GameObject banner = Instantiate(_bannerSmall, _transContent);
            // SetAsFirstSibling puts the new banner at the top of the content layout; each call
            // adds another banner and shows the top lists again.
            banner.transform.SetAsFirstSibling();
            ShowListUI().Forget();
        }

        private void ShowBannerBig()
        {
            GameObject banner = Instantiate(_bannerBig, _transContent);
            banner.transform.SetAsFirstSibling();            
            ShowListUI().Forget();
        }

        async private UniTaskVoid ShowListUI()
        {
            // Waits 150 ms before toggling the lists. VIP or review then uses top padding 25, and
            // free users get 50.
            await UniTask.Delay(150);
            if (Define.isVipClass() || DataManager.Instance.ixtaNixConfig.isReview)
            {
                if (_UIListVip.Count > 0)
                {
                    for (int i = 0; i < _UIListVip.Count; i++)
                    {
                        if (_UIListVip[i] != null)
                        {
                            _UIListVip[i].SetActive(true);
                        }
                    }
                }
                _verticalPanelHome.padding.top = 25;
            }
            else
            {
                if (_UIListsFree.Count > 0)
                {
                    for (int i = 0; i < _UIListsFree.Count; i++)
                    {
                        if (_UIListsFree[i] != null)
                        {
                            _UIListsFree[i].SetActive(true);
                        }
                    }
                }
                _verticalPanelHome.padding.top = 50;
            }
        }

        private void ShowKeepUserLessonReport()
        {
            if (Flashsale.isON())
            {
                Instantiate(_popupKeepUserReportFlashSale, _canvasPopup.transform);
            }else
                Instantiate(_popupKeepUserReport, _canvasPopup.transform);
        }
        void ShowUIHoliday()
        {
            // Holiday UI is skipped in review mode or when APIRequest.instance.IsShowLiXiTetEvent
            // returns false.
            if (DataManager.Instance.ixtaNixConfig.isReview || !APIRequest.instance.IsShowLiXiTetEvent())
                return;
            Tet2024EventManager.CheckAndEnableEvent();
            if (Tet2024EventManager.MIsEventAvalable)
            {
                _btnHoliday.SetActive(true);
                // The label shows the count from GetAvailableOpen; the true argument lets an
                // inactive child text be found.
                _btnHoliday.GetComponentInChildren<TMP_Text>(true).text = Tet2024EventManager.GetAvailableOpen().ToString();
                ShowHolidayPopup();
            }
            else _btnHoliday.SetActive(false);
        }
        private void ShowHolidayPopup()
        {
            // Returns in review mode, when the event flag is off, or when another popup or the BGV
            // popup is marked open.
            if (DataManager.Instance.ixtaNixConfig.isReview || !APIRequest.instance.IsShowLiXiTetEvent() || DataManager.Instance.ixtaNixConfig.isPopupAlive || DataManager.Instance.ixtaNixConfig.isOpenPopupBGV)
                return;

            EventDispatcherExtension.PostEvent(this, EventID.HOME_CANCEL_ALL_CORORINE);
            // Today's date as ddMMyyyy is the once-a-day key. It is saved only after the popup
            // actually opens, so a day that fails the checks is tried again on the next call.
            var currentDate = System.DateTime.Today.ToString("ddMMyyyy");
            if (!PlayerPrefs.GetString(Tet2024EventManager.KEY_OPEN_NEW_DAY, "").Equals(currentDate))
            {
                // The new-day popup needs GetValuePerDay below 2, at least one available open and
                // not everything unlocked; ShowCompletedPartHolidayPopup covers values of 2 or
                // more.
                if (Tet2024EventManager.GetValuePerDay() < 2)
                {
                    var hasAvailableOpen = Tet2024EventManager.GetAvailableOpen() > 0;
                    var isAll = Tet2024EventManager.IsUnlockedAll();
                    if (hasAvailableOpen && !isAll)
                    {
                        var popup = Instantiate(_holidayEventPopup, _canvasPopup.transform);
                        // IsNewDay tells the popup which of the two entry paths opened it; this
                        // path sets true.
                        popup.GetComponent<TetEventPopupMenu>().IsNewDay = true;
                        PlayerPrefs.SetString(Tet2024EventManager.KEY_OPEN_NEW_DAY, currentDate);
                    }
                }
            }
        }

        private void ShowCompletedPartHolidayPopup()
        {
            if (DataManager.Instance.ixtaNixConfig.isReview || !APIRequest.instance.IsShowLiXiTetEvent() || DataManager.Instance.ixtaNixConfig.isPopupAlive || DataManager.Instance.ixtaNixConfig.isOpenPopupBGV)
                return;

            var currentDate = System.DateTime.Today.ToString("ddMMyyyy");
            // A separate PlayerPrefs key lets the completed-part popup and the new-day popup each
            // track their own day.
            if (!PlayerPrefs.GetString(Tet2024EventManager.KEY_COMPLETED_A_PART, "").Equals(currentDate))
            {
                if (Tet2024EventManager.GetValuePerDay() >= 2)
                {
                    var hasAvailableOpen = Tet2024EventManager.GetAvailableOpen() > 0;
                    var isAll = Tet2024EventManager.IsUnlockedAll();
                    if (hasAvailableOpen && !isAll)
                    {
                        var popup = Instantiate(_holidayEventPopup, _canvasPopup.transform);
                        popup.GetComponent<TetEventPopupMenu>().IsNewDay = false;
                        PlayerPrefs.SetString(Tet2024EventManager.KEY_COMPLETED_A_PART, currentDate);
                    }
                }
            }
        }
    }
}
