/*
 * Builds the all-lessons screen for the current level, with one unit view per configured unit and
 * one lesson row per lesson. It then scrolls to and highlights the unit holding the first
 * unfinished lesson. Row clicks arrive through the event dispatcher. A click copies the lesson
 * into DataManager's current-lesson record and key, starts an image download and requests the
 * lesson's part list. Depending on the result it goes home, opens the download panel or shows a
 * network error. Scene changes go through moveHome, which keeps a waiting indicator up for 150 ms
 * first.
 */
using Cysharp.Threading.Tasks;
using MATH_JALNENIX;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuanoLio
{
    public class AllLessonControllerSchool : MonoBehaviour
    {
        [SerializeField] private TMP_Text _txtName;
        [SerializeField] private GameObject _loading;
        [SerializeField] private GameObject _panelNetworkError;
        [SerializeField] private GameObject _panelDownload;

        [SerializeField] private GameObject _unitPrefab;
        [SerializeField] private GameObject _lessonPrefab;
        [SerializeField] private GameObject _objBottom;

        [SerializeField] private Transform _transParent;
        [SerializeField] private Transform _canvasPopup;
        [SerializeField] private VerticalLayoutGroup _vertical;
        [SerializeField] private RectTransform _rectContent;
        [SerializeField] private RectTransform _verticalSlider;

        [SerializeField] private Color32 _colorNormal;
        [SerializeField] private Color32 _colorFocus;

        /// <summary>
        /// Filled in config order. CheckAutoScroll and AutoScrollUnit index it as unit position
        /// minus one, so positions must be 1-based and match this order.
        /// </summary>
        public List<AllLessonUnit> _allLessonUnits = new List<AllLessonUnit>();

        void OnDestroy()
        {
            _unitPrefab = null;
            _lessonPrefab = null;
            _panelNetworkError = null;
        }

        void Start()
        {
            this.RegisterListener(EventID.ALL_LESSON_CLICK_LESSON, (object param) =>
            {
                // The cast assumes every ALL_LESSON_CLICK_LESSON post carries a
                // LessonItemInfoSchool, as AllLessonItem sends.
                OnClickLessonItem((LessonItemInfoSchool)param);
            });

            InitData();
        }

        private void InitData()
        {
            if (_loading)
            {
                _loading.SetActive(true);
            }
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // With vSyncCount above zero, Unity ignores targetFrameRate, so the frame rate follows
            // every second display refresh.
            QualitySettings.vSyncCount = 2;
            Application.targetFrameRate = 100;
            // Opens a 9:16 portrait window sized from the display height; a 1920-pixel-high
            // display gives 1080 × 1920.
            Screen.SetResolution((Display.main.systemHeight * 9) / 16, Display.main.systemHeight, false);

            // The extra bottom padding keeps the last unit from sitting under _objBottom.
            _vertical.padding.bottom = 150;

            ShowData();
        }

        private void ShowData()
        {
            _txtName.text = $"Level {DataManager.Instance.jalnenixKeyInt.level}";
            for (int i = 0; i < DataManager.Instance.quanoLioConfig._unitInfoList._allLesson.Count; i++)
            {
                GameObject unitObj = Instantiate(_unitPrefab, _transParent);
                AllLessonUnit allLessonUnit = unitObj.GetComponent<AllLessonUnit>();
                // Rows are created and added to the unit before allLessonUnit.InitData runs,
                // because InitData styles those rows and computes _height from their count.
                for (int j = 0; j < DataManager.Instance.quanoLioConfig._unitInfoList._allLesson[i]._items.Count; j++)
                {
                    GameObject lessonObj = Instantiate(_lessonPrefab, allLessonUnit.getTransParent());
                    AllLessonItem allLessonItem = lessonObj.GetComponent<AllLessonItem>();

                    LessonItemInfoSchool lessonItemInfoSchool = DataManager.Instance.quanoLioConfig._unitInfoList._allLesson[i]._items[j];
                    allLessonItem.InitData(lessonItemInfoSchool);
      
                    allLessonUnit._items.Add(allLessonItem);
                }
                allLessonUnit.InitData(DataManager.Instance.quanoLioConfig._unitInfoList._allLesson[i]);
                _allLessonUnits.Add(allLessonUnit);
            }

            // Starts the list scrolled to the top before any automatic scroll.
            _rectContent.anchoredPosition = Vector2.zero;
            if (Define.isPC())
            {
                // Bottom inset of the scroll view is 150 on PC and 50 on other platforms.
                _verticalSlider.offsetMin = new Vector2(_verticalSlider.offsetMin.x, 150);
            }
            else
            {
                _verticalSlider.offsetMin = new Vector2(_verticalSlider.offsetMin.x, 50);
            }
            _rectContent.offsetMax = new Vector2(0, _rectContent.offsetMax.y);

            // The loading overlay is hidden 500 ms later, not immediately.
            ShowLoading(false).Forget();

            CheckAutoScroll();

            // After 100 ms the bottom object is shown and moved to the last sibling, so it lays
            // out after every unit.
            ShowBottom(100).Forget();
        }

        private async UniTaskVoid ShowBottom(int _timeDelay = 0)
        {
            await UniTask.Delay(_timeDelay, false, PlayerLoopTiming.Update);
            try
            {
                _objBottom.SetActive(true);
                _objBottom.transform.SetAsLastSibling();
            }
            catch(System.Exception) { }
        }

        public void OnClickBack()
        {
            // Clears the source, ids and current-lesson record so home does not reopen a lesson.
            DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.NONE;
            DataManager.Instance.jalnenixKeyInt.idLesson = 0;
            DataManager.Instance.jalnenixKeyInt.idUnit = 0;
            DataManager.Instance._homeLessonCurrentSchool.Reset();
            moveHome().Forget();
        }

        private void OnClickLessonItem(LessonItemInfoSchool _info)
        {
            // When offline, only already-downloaded lessons can be opened; otherwise nothing is
            // stored and the error panel appears.
            if (DEFINESchool.isNetworkDisconnected() && !DEFINESchool._hasDownloadLesson(_info._idLesson))
            {
                ShowNetworkError();
                return;
            }

            DataManager.Instance._homeLessonCurrentSchool._id = _info._idLesson;
            DataManager.Instance._homeLessonCurrentSchool._idUnit = _info._idUnit;
            DataManager.Instance._homeLessonCurrentSchool._nameVI = _info._nameVi;
            DataManager.Instance._homeLessonCurrentSchool._nameEN = _info._name;
            DataManager.Instance._homeLessonCurrentSchool._score = _info._score;
            DataManager.Instance._homeLessonCurrentSchool._positionLesson = _info._positionLesson;
            DataManager.Instance._homeLessonCurrentSchool._positionUnit = _info._positionUnit;

            // For level 3 and lesson 125 this gives PATH_LOCAL/3/125.png.
            DataManager.Instance._homeLessonCurrentSchool._path = $"{DEFINESchool.PATH_LOCAL}/{DataManager.Instance.getLevel()}/{_info._idLesson}.png";

            DataManager.Instance._homeLessonCurrentSchool._urlImg = _info._urlImage;
            if (string.IsNullOrEmpty(_info._urlImage) == false)
            {
                if (DataManager.Instance._homeLessonCurrentSchool._urlImg.Contains("https://") == false)
                {
                    DataManager.Instance._homeLessonCurrentSchool._urlImg = LocalPathUtils.domain + DataManager.Instance._homeLessonCurrentSchool._urlImg;
                }
            }
            DEFINESchool.DownloadImage(DataManager.Instance._homeLessonCurrentSchool._urlImg, DataManager.Instance._homeLessonCurrentSchool._path);

            DataManager.Instance.jalnenixKeyInt.idLesson = _info._idLesson;
            DataManager.Instance.jalnenixKeyInt.idUnit = _info._idUnit;

            DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.CHOOSE_LESSON_FROM_ALL_LESSON;
            // Clears the part identities before the part list for the new lesson is requested.
            LessonAndPartIdentity.partIdentity.Clear();

            if(DataManager.Instance.quanoLioConfig._isDownloadIntro)
            {
                // The intro overview request runs in the background and only when the config flag
                // is set.
                IntroGamesController.GetLessonOverviewAPI(DataManager.Instance.jalnenixKeyInt.idLesson).Forget();
            }

            // On success, an already-downloaded lesson goes straight home and any other lesson
            // opens the download panel. A failed request shows the network error.
            StartCoroutine(APIRequest.instance.ApiGetListPartSchoolFromAllLesson(DataManager.Instance._homeLessonCurrentSchool._id, (isDone) =>
            {
                if (isDone)
                {
                    if (DEFINESchool._hasDownloadLesson(_info._idLesson))
                    {
                        DownloadSuccessed();
                    }
                    else
                    {
                        _panelDownload.SetActive(true);
                    }
                }
                else
                {
                    ShowNetworkError();
                }
            }));
        }

        /// <summary>
        /// Public entry that moves to home; the click flow calls it directly for downloaded
        /// lessons.
        /// </summary>
        public void DownloadSuccessed()
        {
            moveHome().Forget();
        }

        private async UniTaskVoid moveHome()
        {
            WaitingCycle.WaitingForResponse(_canvasPopup);
            await UniTask.Delay(150, false, PlayerLoopTiming.Update);
            WaitingCycle.HideCycle();

            // BottomMenuSchool.LESSON is stored in DEFINESchool._currentMenu before the home scene
            // is loaded.
            DEFINESchool._currentMenu = BottomMenuSchool.LESSON;
            DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        }

        private async UniTaskVoid ShowLoading(bool _isShow)
        {
            await UniTask.Delay(500, false, PlayerLoopTiming.Update);
            if (_loading)
            {
                _loading.SetActive(_isShow);
            }
        }

        private void ShowNetworkError()
        {
            // Each call creates a new copy of the error panel under the popup canvas.
            Instantiate(_panelNetworkError, _canvasPopup.transform);
        }

        /// <summary>
        /// _index is the 1-based unit position. The offset adds each earlier unit's _height plus 20
        /// spacing; with index 3 and heights 384 and 284 it is 384+20+284+20 = 708. The 150 ms wait
        /// runs before the heights are read.
        /// </summary>
        private async UniTaskVoid AutoScrollUnit(int _index)
        {
            await UniTask.Delay(150, false, PlayerLoopTiming.Update);

            float valueContent = 0;
            for (int i = 0; i < _index - 1; i++)
            {
                valueContent += _allLessonUnits[i]._height + 20;
            }
            _rectContent.anchoredPosition = new Vector2(_rectContent.anchoredPosition.x, valueContent);

            _allLessonUnits[_index - 1].ShowFocus(_colorFocus);
        }

        private void CheckAutoScroll()
        {
            // A finished level gets no automatic scroll or highlight.
            if (DEFINESchool.isFinishedLevelSchool(DataManager.Instance.jalnenixKeyInt.idLevel))
            {
                return;
            }

            // The search starts at the last-played lesson if it is in the flat lesson list.
            // Otherwise it starts at the first lesson of the first unit in the API unit data.
            bool _isContain = DataManager.Instance.quanoLioConfig._allLessonSchool.Any(a => a._idLesson == DataManager.Instance.quanoLioConfig._idLessonLasted);
            int _indexLesson = 0;
            if(_isContain)
            {
                _indexLesson = DataManager.Instance.quanoLioConfig._allLessonSchool.FindIndex(a => a._idLesson == DataManager.Instance.quanoLioConfig._idLessonLasted);
            }
            else
            {
                _indexLesson = DataManager.Instance.quanoLioConfig._allLessonSchool.FindIndex(a => a._idLesson == APIRequest.instance.dataUnit.data[0].lessons[0].id);
            }
            
            int _index = -1;
            // Scans forward for the first unfinished lesson; for [done, done, open] starting at 0,
            // _index becomes 2.
            for (int i = _indexLesson; i < DataManager.Instance.quanoLioConfig._allLessonSchool.Count; i++)
            {
                if(!DataManager.Instance.quanoLioConfig._allLessonSchool[i]._isFinished)
                {
                    _index = i;
                    break; 
                }
            }

            // If every lesson from the start point is finished, nothing is scrolled or marked.
            if (_index >= 0)
            {
                int _positionUnit = DataManager.Instance.quanoLioConfig._allLessonSchool[_index]._positionUnit;
                int _idLesson = DataManager.Instance.quanoLioConfig._allLessonSchool[_index]._idLesson;

                // The scroll happens after its delay, while the row marking below happens at once.
                AutoScrollUnit(_positionUnit).Forget();

                // Marks as can-learn every row in that unit whose lesson id matches.
                for (int i = 0; i < _allLessonUnits[_positionUnit - 1]._items.Count; i++)
                {
                    if (_allLessonUnits[_positionUnit - 1]._items[i]._lessonInfo._idLesson == _idLesson)
                    {
                        _allLessonUnits[_positionUnit - 1]._items[i].ShowCanLearn();
                    }
                }
            }
        }
    }
}
