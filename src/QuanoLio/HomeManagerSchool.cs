/*
 * Runs the school home screen in two stages. When the profile finishes loading, it fetches the
 * units and lessons for the current level, flattens them into
 * `DataManager.Instance.quanoLioConfig._allLessonSchool` with finished flags and scores taken from
 * the profile, then picks one lesson card to show or shows the end-of-level screen. When a lesson
 * is opened, it fetches that lesson's parts and builds one part item per part, plus a report item,
 * each marked as current, passed or disabled. Clicking a part loads its game list and switches
 * scene. The methods share state through `DataManager.Instance` and `APIRequest.instance` and talk
 * to the UI only via `PostEvent`, so nothing runs until `Start` has registered the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using QuanoLio;
using DG.Tweening;
using Mkey;
using UnityEngine;
using UnityEngine.UI;
    namespace QuanoLio
    {
public class HomeManagerSchool : MonoBehaviour
{
    #region ====== DATA ======

    /// <summary>
    /// Holds the lesson chosen for the home card. `CallbackListUnitAndLesson` or `StartNewData`
    /// adds it, and `ShowLessonCurrent` only ever reads entry 0.
    /// </summary>
    [Header("Data")] public List<LessonInfoSchool> _lessonCurrent;

    #endregion

    #region ====== HOME_SCREEN ======

    [Header("Home")] [SerializeField] private GameObject _lessonPrefab;
    [SerializeField] private GameObject _popupMicro;
    [SerializeField] private GameObject _popupCamera;
    [SerializeField] private GameObject _popupMuteiOS;
    [SerializeField] private Transform _canvasPopup;
    [SerializeField] private Transform _parentHome;
    [SerializeField] private List<GameObject> _lessonList;
    [SerializeField] private GameObject _guiding;

    #endregion

    #region ====== PART_SCREEN ======

    /// <summary>
    /// Matched against part names by the lowercased text of `_partType`. Entries whose type text
    /// contains "none", "report" or "default" act as fallbacks when no name matches.
    /// </summary>
    [Header("Part")] [SerializeField] private List<HomePartConfig> homePartConfigs;
    [SerializeField] private Transform _transPanelPart;
    [SerializeField] private GameObject _partPrefabs;
    /// <summary>
    /// One entry per API part, in API order, so index i lines up with `dataPart.parts[i]`; the
    /// report item is never added. A non-empty list makes `ShowListPart` return at once, so the
    /// list also marks the part screen as built until `OnClickBackPart` clears it.
    /// </summary>
    [SerializeField] private List<HomePartSchool> _partList;

    #endregion

    #region ====== VARIABLE ======

    [Header("Variables")] public MuteSwitchDetector detector;
    [SerializeField] OpenAppSettingController _openAppSetting;

    /// <summary>
    /// Part to learn now: the first part, or the last unscored part that follows a scored one, as
    /// set by `ShowPartNormal`.
    /// </summary>
    public HomePartSchool _partCurrent;
    /// <summary>
    /// Assigned only by the second pass of `ShowPartNormal`, together with `_partCurrent`.
    /// </summary>
    public HomePartSchool _partNext;
    /// <summary>
    /// Report item built by `ShowPartReport`. `ShowListPart` activates it and `OnClickBackPart`
    /// nulls it.
    /// </summary>
    public HomePartSchool _partReport;

    /// <summary>
    /// Index in `_allLessonSchool` of the first unfinished lesson at or after `_index`. It is a
    /// field, so a search that finds nothing leaves the value from the previous run (0 on the first
    /// run).
    /// </summary>
    private int _indexNew;
    /// <summary>
    /// Index in `_allLessonSchool` of the resume lesson, which is the last logged lesson or else
    /// the first lesson of the first unit.
    /// </summary>
    private int _index;

    #endregion

    #region ====== SYSTEM ======

    /// <summary>
    /// Replaces the three list fields with fresh empty lists, so anything serialized into them is
    /// not used at runtime, and `OnDestroy`'s `Clear` calls never meet null.
    /// </summary>
    void Awake()
    {
        _lessonCurrent = new List<LessonInfoSchool>();
        _lessonList = new List<GameObject>();
        _partList = new List<HomePartSchool>();
    }

    /// <summary>
    /// Drops the prefab references and empties the lesson and part lists when the component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        _lessonPrefab = null;
        _partPrefabs = null;
        _lessonCurrent.Clear();
        _partList.Clear();
    }

    /// <summary>
    /// All event wiring and display setup start here, after `Awake` has created the lists the
    /// handlers write to.
    /// </summary>
    void Start()
    {
        RegisterEvent();
    }

    #endregion

    #region ====== DEFAULT ======

    /// <summary>
    /// Sets display settings, registers the three home events and retries any pending energy vote.
    /// It must run before the profile-loaded event fires, or `GetData` never starts.
    /// </summary>
    private void RegisterEvent()
    {
        // Keeps the screen awake. `vSyncCount` 2 waits for every second vertical blank; where
        // vSync applies it takes precedence over `targetFrameRate`, for example 30 fps on a 60 Hz
        // display.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 2;
        Application.targetFrameRate = 100;

        // Opens a windowed portrait 9:16 view sized from the display height. For example, 1080 px
        // gives 1080 * 9 / 16 = 607 px wide after integer division.
        Screen.SetResolution(Display.main.systemHeight * 9 / 16, Display.main.systemHeight, false);

        // Each handler casts its parameter directly, so posting one of these events with a
        // parameter of the wrong type throws `InvalidCastException`. The `HOME_CLICK_LESSON` flag
        // says whether a user click triggered it, which decides whether a download prompt may
        // appear.
        this.RegisterListener(EventID.HOME_ONCLICK_PART, (param) => OnClickPart((HomePartData) param));
        this.RegisterListener(EventID.HOME_CLICK_LESSON, (param) => RegisterOnClickLesson((bool) param));
        this.RegisterListener(EventID.HOME_LOADING_PROFILE_SUCCESS, (param) => GetData((bool) param).Forget());

        SoundManager.instance.ChangeMusicEn();

        // Resends an energy vote kept in `PlayerPrefs` from an earlier session.
        OnResendVoteEnergy();
    }

    /// <summary>
    /// Runs only when the profile load succeeded. A stored part or lesson id means the player is
    /// returning from a part, so the part screen is reopened. With `TOPIC_LIST` as the source, it
    /// goes straight to loading parts for `DataManager`'s current lesson as a non-user click (no
    /// download prompt); otherwise it loads the full unit list for the level.
    /// </summary>
    async UniTaskVoid GetData(bool _isDone)
    {
        if (!_isDone) return;
        await UniTask.Delay(0, false, PlayerLoopTiming.Update);

        if (DataManager.Instance.jalnenixKeyInt.idPart != 0 || DataManager.Instance.jalnenixKeyInt.idLesson != 0)
        {
            CheckOpenPartAuto(0).Forget();
        }

        if (DataManager.Instance.quanoLioConfig.sourceDataFrom == IxtaNix.SOURCE_DATA_FROM.TOPIC_LIST)
        {
            RegisterOnClickLesson(false);
        }
        else
        {
            GetAllLesson();
        }
    }

    /// <summary>
    /// Starts the unit-list request as a coroutine on this component, for the current level id;
    /// `CallbackListUnitAndLesson` receives the success flag and level id.
    /// </summary>
    void GetAllLesson() =>
        StartCoroutine(APIRequest.instance.ApiGetListUnitSchool(DataManager.Instance.getIdLevel(),
            CallbackListUnitAndLesson));

    /// <summary>
    /// Rebuilds the level's lesson data from `APIRequest.instance.dataUnit` and the profile, then
    /// chooses what the home screen shows: the end-of-level screen, the card of the next unfinished
    /// lesson, or the first lesson. On a false flag the method does nothing, so the loading overlay
    /// stays as it is.
    /// </summary>
    void CallbackListUnitAndLesson(bool callack, int idLevel)
    {
        if (callack)
        {
            // Clears both caches first so that repeated loads do not append the same units and
            // lessons twice.
            if (DataManager.Instance.quanoLioConfig._unitInfoList._allLesson.Count > 0)
            {
                DataManager.Instance.quanoLioConfig._unitInfoList._allLesson.Clear();
            }

            if (DataManager.Instance.quanoLioConfig._allLessonSchool.Count > 0)
            {
                DataManager.Instance.quanoLioConfig._allLessonSchool.Clear();
            }

            // Works out the resume point. It uses the profile's `schoolLastLog` when present,
            // otherwise the first lesson of the first unit. The fallback indexes
            // `data[0].lessons[0]`, so an empty unit list or an empty first unit throws
            // `ArgumentOutOfRangeException`.
            if (APIRequest.instance.profileUser.data != null)
            {
                if (APIRequest.instance.profileUser.data.schoolLastLog != null)
                {
                    DataManager.Instance.quanoLioConfig._idUnitLasted =
                        APIRequest.instance.profileUser.data.schoolLastLog.unitid;
                    DataManager.Instance.quanoLioConfig._idLessonLasted =
                        APIRequest.instance.profileUser.data.schoolLastLog.lessonid;
                }
                else
                {
                    DataManager.Instance.quanoLioConfig._idUnitLasted =
                        APIRequest.instance.dataUnit.data[0].info.id;
                    DataManager.Instance.quanoLioConfig._idLessonLasted =
                        APIRequest.instance.dataUnit.data[0].lessons[0].id;
                }
            }
            else
            {
                DataManager.Instance.quanoLioConfig._idUnitLasted =
                    APIRequest.instance.dataUnit.data[0].info.id;
                DataManager.Instance.quanoLioConfig._idLessonLasted =
                    APIRequest.instance.dataUnit.data[0].lessons[0].id;
            }

            // Builds one `UnitInfoSchool` per API unit in API order; only the unit whose id equals
            // the resume unit gets `_isAllowShowContinue`.
            for (int i = 0; i < APIRequest.instance.dataUnit.data.Count; i++)
            {
                UnitInfoSchool _unitItems = new UnitInfoSchool();

                _unitItems._idUnit = APIRequest.instance.dataUnit.data[i].info.id;
                _unitItems._unit = APIRequest.instance.dataUnit.data[i].info.name;
                _unitItems._unitVi = APIRequest.instance.dataUnit.data[i].info.nameVi;
                _unitItems._position = APIRequest.instance.dataUnit.data[i].info.position;

                if (_unitItems._idUnit == DataManager.Instance.quanoLioConfig._idUnitLasted)
                {
                    _unitItems._isAllowShowContinue = true;
                }
                else
                {
                    _unitItems._isAllowShowContinue = false;
                }

                // Copies each lesson. `_nameUnit` comes from the lesson's nested unit, and
                // `_positionUnit`/`_idUnit` from the enclosing unit info.
                for (int j = 0; j < APIRequest.instance.dataUnit.data[i].lessons.Count; j++)
                {
                    LessonItemInfoSchool _lessonItem = new LessonItemInfoSchool();

                    _lessonItem._name = APIRequest.instance.dataUnit.data[i].lessons[j].name;
                    _lessonItem._nameVi = APIRequest.instance.dataUnit.data[i].lessons[j].nameVi;
                    _lessonItem._nameUnit = APIRequest.instance.dataUnit.data[i].lessons[j].unit.nameVi;
                    _lessonItem._idLesson = APIRequest.instance.dataUnit.data[i].lessons[j].id;
                    _lessonItem._positionUnit = APIRequest.instance.dataUnit.data[i].info.position;
                    _lessonItem._idUnit = APIRequest.instance.dataUnit.data[i].info.id;
                    _lessonItem._positionLesson = APIRequest.instance.dataUnit.data[i].lessons[j].position;
                    _lessonItem._urlImage = APIRequest.instance.dataUnit.data[i].lessons[j].imgLearned;

                    // Scores come from the profile entry keyed by the level id as a string. A
                    // lesson listed in `lessonFinished` is marked finished with its rounded point,
                    // and a finished lesson missing from `lessonPoints` throws
                    // `KeyNotFoundException`. An unfinished lesson that has a point keeps the
                    // score but stays unfinished. `Mathf.RoundToInt` rounds halves to even: 6.5
                    // gives 6, 7.5 gives 8. With no profile data or no level infos, the score
                    // keeps its default.
                    if (APIRequest.instance.profileUser.data != null)
                    {
                        if (APIRequest.instance.profileUser.data.levelInfosSchool != null)
                        {
                            if (APIRequest.instance.profileUser.data.levelInfosSchool.Any(x =>
                                x.Key.Equals(DataManager.Instance.getIdLevel().ToString())))
                            {
                                if (APIRequest.instance.profileUser.data
                                    .levelInfosSchool[
                                            DataManager.Instance.getIdLevel().ToString()]
                                        .lessonFinished.Exists(x =>
                                            x.Equals(APIRequest.instance.dataUnit.data[i].lessons[j].id.ToString())))
                                {
                                    int score = Mathf.RoundToInt(
                                        APIRequest.instance.profileUser.data
                                            .levelInfosSchool[
                                                DataManager.Instance.getIdLevel().ToString()]
                                            .lessonPoints[
                                                APIRequest.instance.dataUnit.data[i].lessons[j].id.ToString()]);
                                    _lessonItem._isFinished = true;
                                    _lessonItem._score = score;
                                }
                                else
                                {
                                    if (APIRequest.instance.profileUser.data
                                        .levelInfosSchool[
                                                DataManager.Instance.getIdLevel().ToString()]
                                            .lessonPoints.ContainsKey(APIRequest.instance.dataUnit.data[i].lessons[j]
                                                .id.ToString()))
                                    {
                                        int score = Mathf.RoundToInt(
                                            APIRequest.instance.profileUser.data
                                                .levelInfosSchool[
                                                    DataManager.Instance.getIdLevel().ToString()]
                                                .lessonPoints[
                                                    APIRequest.instance.dataUnit.data[i].lessons[j].id.ToString()]);
                                        _lessonItem._score = score;
                                    }
                                    else
                                    {
                                        _lessonItem._score = 0;
                                    }
                                }
                            }
                            else
                            {
                                _lessonItem._score = 0;
                            }
                        }
                    }

                    // A unit is finished only when every one of its lessons is.
                    _unitItems._isFinished = (j == 0 || _unitItems._isFinished) && _lessonItem._isFinished;
                    // The flat list is ordered unit by unit, then lesson by lesson, and the index
                    // search below depends on that order.
                    _unitItems._items.Add(_lessonItem);

                    DataManager.Instance.quanoLioConfig._allLessonSchool.Add(_lessonItem);
                }

                DataManager.Instance.quanoLioConfig._unitInfoList._allLesson.Add(_unitItems);
            }

            // A fully finished level skips the lesson card and shows the end-of-level screen,
            // hides loading and shows the bottom menu.
            if (DEFINESchool.isFinishedLevelSchool(idLevel))
            {
                this.PostEvent(EventID.HOME_SHOW_END_LEVEL_TOTAL);
                this.PostEvent(EventID.SHOW_LOADING_ALL, false);
                this.PostEvent(EventID.SHOW_BOTTOM_MENU, true);
            }
            else
            {
                // Scans forward from the resume lesson for the first unfinished one. For example,
                // with [A done, B done, C open] and A as the resume lesson, `_index` is 0 and
                // `_indexNew` is 2, so C's card is shown.
                if (DataManager.Instance.quanoLioConfig._allLessonSchool.Any(a =>
                    a._idLesson == DataManager.Instance.quanoLioConfig._idLessonLasted))
                {
                    _index = DataManager.Instance.quanoLioConfig._allLessonSchool.FindIndex(a =>
                        a._idLesson == DataManager.Instance.quanoLioConfig._idLessonLasted);

                    for (int i = _index; i < DataManager.Instance.quanoLioConfig._allLessonSchool.Count; i++)
                    {
                        if (!DataManager.Instance.quanoLioConfig._allLessonSchool[i]._isFinished)
                        {
                            _indexNew = i;
                            break;
                        }
                    }
                }
                else
                {
                    // The resume lesson is not in this level, so the scan starts from the first
                    // unit's first lesson, which is entry 0 of the flat list when that unit has
                    // lessons.
                    _index = DataManager.Instance.quanoLioConfig._allLessonSchool.FindIndex(a =>
                        a._idLesson == APIRequest.instance.dataUnit.data[0].lessons[0].id);

                    for (int i = _index; i < DataManager.Instance.quanoLioConfig._allLessonSchool.Count; i++)
                    {
                        if (!DataManager.Instance.quanoLioConfig._allLessonSchool[i]._isFinished)
                        {
                            _indexNew = i;
                            break;
                        }
                    }
                }

                // A positive index builds the card from the flat-list entry. The image URL is
                // `LocalPathUtils.domain` plus the learned image path, and the local path has the
                // form `PATH_LOCAL/level/lessonId.png`.
                if (_indexNew > 0)
                {
                    LessonInfoSchool _data = new LessonInfoSchool();
                    _data._id = DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._idLesson;
                    _data._idUnit = DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._idUnit;
                    _data._positionLesson =
                        DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._positionLesson;
                    _data._positionUnit =
                        DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._positionUnit;
                    _data._nameUnit = DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._nameUnit;
                    _data._nameVI = DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._nameVi;
                    _data._nameEN = DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._name;
                    _data._urlImg = LocalPathUtils.domain +
                                    DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._urlImage;
                    _data._path = string.Format("{0}/{1}/{2}{3}",
                        DEFINESchool.PATH_LOCAL,
                        DataManager.Instance.getLevel(),
                        DataManager.Instance.quanoLioConfig._allLessonSchool[_indexNew]._idLesson,
                        ".png");

                    _lessonCurrent.Add(_data);

                    ShowLessonCurrent(0).Forget();
                }
                else
                {
                    // Index 0 for both values means the first lesson is the one to learn, so
                    // `StartNewData` builds its card. Any other case shows the end-of-level screen
                    // instead.
                    if (_index == 0 && _indexNew == 0)
                    {
                        StartNewData();
                    }
                    else
                    {
                        this.PostEvent(EventID.HOME_SHOW_END_LEVEL_TOTAL);
                        this.PostEvent(EventID.SHOW_BOTTOM_MENU, true);
                        this.PostEvent(EventID.SHOW_LOADING_ALL, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the home card for the first lesson of the first unit straight from the API lesson
    /// model, taking unit id, position and name from the lesson's own unit fields. It throws if
    /// that unit has no lessons.
    /// </summary>
    private void StartNewData()
    {
        LessonInfoSchool lessonInfo = new LessonInfoSchool();
        Lesson _lesson = APIRequest.instance.dataUnit.data[0].lessons[0];
        lessonInfo._id = _lesson.id;
        lessonInfo._idUnit = _lesson.unitId;
        lessonInfo._positionLesson = _lesson.position;
        lessonInfo._positionUnit = _lesson.unit.position;
        lessonInfo._nameUnit = _lesson.unit.nameVi;
        lessonInfo._nameVI = _lesson.nameVi;
        lessonInfo._nameEN = _lesson.name;
        lessonInfo._urlImg = LocalPathUtils.domain + _lesson.imgLearned;
        lessonInfo._path = string.Format("{0}/{1}/{2}{3}",
            DEFINESchool.PATH_LOCAL,
            DataManager.Instance.getLevel(),
            _lesson.id,
            ".png");

        _lessonCurrent.Add(lessonInfo);

        ShowLessonCurrent(0).Forget();
    }

    /// <summary>
    /// Reopens the part screen for `DataManager`'s current lesson when the part list from the
    /// previous visit is still held in `APIRequest`; otherwise it does nothing. It recomputes the
    /// lesson-complete flag before building parts, because `ShowListPart` reads that flag to decide
    /// whether to activate the report item.
    /// </summary>
    async UniTaskVoid CheckOpenPartAuto(int _timeDelay = 0)
    {
        await UniTask.Delay(_timeDelay, false, PlayerLoopTiming.Update);

        if (APIRequest.instance.dataPart != null)
        {
            DataManager.Instance.jalnenixKeyBool.isLessonComplete =
                DEFINESchool.isCompleteLessonSchool(DataManager.Instance._homeLessonCurrentSchool._id.ToString());

            this.PostEvent(EventID.HOME_SHOW_INFO_PART, DataManager.Instance._homeLessonCurrentSchool);
            this.PostEvent(EventID.HOME_SHOW_PART, true);

            DataManager.Instance.jalnenixKeyBool.isIgnoreDisable = false;

            ShowListPart();
            ShowVoteEnergy();
        }
    }

    /// <summary>
    /// With no chosen lesson it only hides loading. Otherwise it instantiates a new card under
    /// `_parentHome` on every call, fills it from entry 0, then hides loading and shows the bottom
    /// menu.
    /// </summary>
    async UniTaskVoid ShowLessonCurrent(int _timeDelay = 0)
    {
        await UniTask.Delay(_timeDelay, false, PlayerLoopTiming.Update);
        if (_lessonCurrent.Count == 0)
        {
            this.PostEvent(EventID.SHOW_LOADING_ALL, false);
            return;
        }

        this.PostEvent(EventID.HOME_SHOW_TODAY_LEARN);
        GameObject _lessonCard = Instantiate(_lessonPrefab, _parentHome);
        _lessonCard.transform.localScale = Vector3.one;
        _lessonCard.GetComponent<LessonSchool>().ShowData(_lessonCurrent[0]);
        this.PostEvent(EventID.SHOW_LOADING_ALL, false);
        this.PostEvent(EventID.SHOW_BOTTOM_MENU, true);
    }

    /// <summary>
    /// Loads the parts of `DataManager`'s current lesson and stores its id, unit and complete flag
    /// first, because `ShowListPart` and `OnClickPart` read them. The part identity lists are kept
    /// only for the `TOPIC_LIST` source. A user click on a lesson that is not downloaded opens the
    /// download prompt; every other successful load opens the part screen. A failed request does
    /// nothing.
    /// </summary>
    private void RegisterOnClickLesson(bool _isUserClick)
    {
        if (DataManager.Instance.quanoLioConfig.sourceDataFrom != IxtaNix.SOURCE_DATA_FROM.TOPIC_LIST)
        {
            LessonAndPartIdentity.partIdentity.Clear();
            LessonAndPartIdentity.partIdentityNgam.Clear();
        }

        DataManager.Instance.jalnenixKeyBool.isLessonComplete =
            DEFINESchool.isCompleteLessonSchool(DataManager.Instance._homeLessonCurrentSchool._id.ToString());
        DataManager.Instance.jalnenixKeyInt.idLesson = DataManager.Instance._homeLessonCurrentSchool._id;
        DataManager.Instance.jalnenixKeyInt.idUnit = DataManager.Instance._homeLessonCurrentSchool._idUnit;
        StartCoroutine(APIRequest.instance.ApiGetListPartSchool(
            DataManager.Instance._homeLessonCurrentSchool._id, (isDone) =>
            {
                if (isDone)
                {
                    if (_isUserClick && !DEFINESchool._hasDownloadLesson(DataManager.Instance._homeLessonCurrentSchool._id))
                    {
                        this.PostEvent(EventID.HOME_SHOW_DOWNLOAD);
                    }
                    else
                    {
                        OnClickDownloadSuccess();
                        // The download check does not depend on i, so either every `partIdentity`
                        // entry is marked as having its resources or none is.
                        for (var i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
                        {
                            if (DEFINESchool._hasDownloadLesson(DataManager.Instance._homeLessonCurrentSchool._id))
                            {
                                LessonAndPartIdentity.partIdentity[i].statusDoneResources = true;
                            }
                        }
                    }
                }
            }));
    }

    /// <summary>
    /// Public so the download flow can call it once the lesson is on disk. It switches from the
    /// home panel to the part panel, builds the part list and unblocks input.
    /// </summary>
    public void OnClickDownloadSuccess()
    {
        this.PostEvent(EventID.HOME_SHOW_INFO_PART, DataManager.Instance._homeLessonCurrentSchool);
        this.PostEvent(EventID.HOME_SHOW_PART, true);
        this.PostEvent(EventID.HOME_SHOW_HOME, false);

        ShowListPart();

        this.PostEvent(EventID.HOME_SHOW_BLOCK_INPUT, false);
    }

    /// <summary>
    /// Builds the part items once per visit, with the normal parts first and then the report item,
    /// so the report sits last among the siblings.
    /// </summary>
    private void ShowListPart()
    {
        if (_partList.Count > 0) return;

        ShowPartNormal();
        ShowPartReport();

        // The report item is activated when the last played part was the final one, its game state
        // is `COMPLETED`, and neither the part nor the lesson was already recorded complete. This
        // is the state right after finishing the final part for the first time.
        if (DataManager.Instance.jalnenixKeyBool.isPartFinal
            && !DataManager.Instance.jalnenixKeyBool.isLessonComplete
            && !DataManager.Instance.jalnenixKeyBool.isPartComplete
            && DataManager.Instance.jalnenixState.stateGame == STATE_GAME.COMPLETED)
        {
            _partReport.SetCurrentActive(true);
        }

        // Fetches the lesson overview for the intro only when intro data has not been downloaded.
        if (!DataManager.Instance.quanoLioConfig._isDownloadIntro)
        {
            IntroGamesController.GetLessonOverviewAPI(DataManager.Instance.jalnenixKeyInt.idLesson).Forget();
        }

        this.PostEvent(EventID.SHOW_LOADING_ALL, false);
    }

    /// <summary>
    /// Creates one part item per API part and sets each item's state from the profile's
    /// `partPoints`. Presence of the part id as a key is what counts as complete. A second pass
    /// then moves the current marker past completed parts.
    /// </summary>
    private void ShowPartNormal()
    {
        if (APIRequest.instance.dataPart == null)
            return;

        for (int i = 0; i < APIRequest.instance.dataPart.parts.Count; i++)
        {
            var go = Instantiate(_partPrefabs, _transPanelPart);
            HomePartSchool _partItem = go.GetComponent<HomePartSchool>();
            int _score = 0;
            int _id = APIRequest.instance.dataPart.parts[i].id;

            _partItem.SetName(APIRequest.instance.dataPart.parts[i].name);
            _partItem.SetFinal(i == APIRequest.instance.dataPart.parts.Count - 1);
            _partItem.SetId(_id);
            _partItem.SetIdLesson(APIRequest.instance.dataPart.parts[i].lessonId);
            _partItem.SetIdInlist(i);
            _partItem.setPartCode(APIRequest.instance.dataPart.parts[i].partCode);

            // Normalizes the name before matching: " Listen-ing " becomes "listening". The config
            // chosen is the first whose lowercased `_partType` text contains that name; otherwise
            // it is the first containing "none", and if there is none of those either, `Find`
            // passes null to `InitPart`.
            var _namePart = APIRequest.instance.dataPart.parts[i].name.Trim().ToLower();
            if (_namePart.Contains("-"))
            {
                _namePart = _namePart.Replace("-", string.Empty);
            }

            if (homePartConfigs.Any(x => x._partType.ToString().ToLower().Contains(_namePart.ToLower())))
            {
                _partItem.InitPart(homePartConfigs.Find(x => x._partType.ToString().ToLower().Contains(_namePart.ToLower())));
            }
            else
            {
                _partItem.InitPart(homePartConfigs.Find(x => x._partType.ToString().ToLower().Contains("none")));
            }


            _partList.Add(_partItem);

            // Check user
            if (APIRequest.instance.profileUser.data != null)
            {
                if (APIRequest.instance.profileUser.data.levelInfosSchool != null)
                {
                    bool hasLevel =
                        APIRequest.instance.profileUser.data.levelInfosSchool.Any(x =>
                            x.Key.Equals(DataManager.Instance.getIdLevel().ToString()));

                    bool isComplete = false;

                    if (hasLevel)
                    {
                        isComplete = APIRequest.instance.profileUser.data
                            .levelInfosSchool[
                                DataManager.Instance.getIdLevel().ToString()]
                            .partPoints.ContainsKey(_id.ToString());

                        if (isComplete)
                        {
                            _score = Mathf.RoundToInt(APIRequest.instance.profileUser.data
                                .levelInfosSchool[
                                    DataManager.Instance.getIdLevel().ToString()]
                                .partPoints[_id.ToString()]);
                            _partItem.SetScorePart(_score);
                            _partItem.SetComplete(isComplete);
                        }
                    }

                    _partItem.SetScorePart(_score);

                    if (i == 0)
                    {
                        if (!isComplete)
                        {
                            _partItem.OnShowCurrentLearn();
                            _partItem.ShowGuding(_guiding);
                        }
                        else
                        {
                            _partItem.OnShowPassed();
                        }

                        _partCurrent = _partItem;
                    }
                    else
                    {
                        _partItem.SetComplete(isComplete);
                        if (isComplete)
                        {
                            _partItem.OnShowPassed();
                        }
                        else
                        {
                            _partItem.OnShowDisable();
                        }
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        _partItem.OnShowCurrentLearn();
                        _partItem.ShowGuding(_guiding);
                        _score = 0;
                        _partCurrent = _partItem;
                    }
                    else
                    {
                        _partItem.OnShowDisable();
                    }
                }
            }
            else
            {
                if (i == 0)
                {
                    _partItem.OnShowCurrentLearn();
                    _partItem.ShowGuding(_guiding);
                    _score = 0;
                    _partCurrent = _partItem;
                }
                else
                {
                    _partItem.OnShowDisable();
                }
            }
        }


        // Second pass over adjacent pairs: when part i is scored and part i+1 is not, part i+1
        // becomes current and active and gets the guide. Every such pair is applied, so with P1
        // scored, P2 open, P3 scored and P4 open, both P2 and P4 show as current, and
        // `_partCurrent`/`_partNext` end as P4.
        if (APIRequest.instance.profileUser.data != null)
        {
            for (int i = 0; i < _partList.Count - 1; i++)
            {
                int _idPartBefore = APIRequest.instance.dataPart.parts[i].id;
                if (!_partList[i]._data._isPartFinal)
                {
                    int _idPart = APIRequest.instance.dataPart.parts[i + 1].id;
                    if (APIRequest.instance.profileUser.data.levelInfosSchool != null)
                    {
                        if (APIRequest.instance.profileUser.data.levelInfosSchool.Any(x =>
                            x.Key.Equals(DataManager.Instance.getIdLevel().ToString())))
                        {
                            bool isPartBefore = APIRequest.instance.profileUser.data
                                .levelInfosSchool[
                                    DataManager.Instance.getIdLevel().ToString()]
                                .partPoints.ContainsKey(_idPartBefore.ToString());
                            bool isPart = APIRequest.instance.profileUser.data
                                .levelInfosSchool[
                                    DataManager.Instance.getIdLevel().ToString()]
                                .partPoints.ContainsKey(_idPart.ToString());

                            if (isPartBefore && !isPart)
                            {
                                _partList[i + 1].OnShowCurrentLearn();
                                _partList[i + 1].SetComplete(false);
                                _partList[i + 1].SetCurrentActive(true);
                                _partList[i + 1].ShowGuding(_guiding);
                                _partNext = _partList[i + 1];

                                _partCurrent = _partList[i + 1];
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the report item from the config whose type text contains "report", falling back to
    /// "default". Its score is the lesson's rounded point when the lesson is in `lessonFinished`; a
    /// finished lesson missing from `lessonPoints` throws `KeyNotFoundException`. It is kept in
    /// `_partReport` and not in `_partList`.
    /// </summary>
    private void ShowPartReport()
    {
        var go = Instantiate(_partPrefabs, _transPanelPart);
        HomePartSchool _partItem = go.GetComponent<HomePartSchool>();
        if (homePartConfigs.Any(x => x._partType.ToString().ToLower().Contains("report")))
        {
            _partItem.InitPart(homePartConfigs.Find(x => x._partType.ToString().ToLower().Contains("report")));
        }
        else
        {
            _partItem.InitPart(homePartConfigs.Find(x => x._partType.ToString().ToLower().Contains("default")));
        }

        _partItem.setPartReport(true);

        int _score = 0;
        if (APIRequest.instance.profileUser.data != null)
        {
            if (APIRequest.instance.profileUser.data.levelInfosSchool != null)
            {
                if (APIRequest.instance.profileUser.data.levelInfosSchool.Any(x =>
                    x.Key.Equals(DataManager.Instance.getIdLevel().ToString())))
                {
                    if (APIRequest.instance.profileUser.data
                        .levelInfosSchool[DataManager.Instance.getIdLevel().ToString()].lessonFinished.Exists(x =>
                            x.Equals(DataManager.Instance.jalnenixKeyInt.idLesson.ToString())))
                    {
                        _score = Mathf.RoundToInt(APIRequest.instance.profileUser.data
                            .levelInfosSchool[
                                DataManager.Instance.getIdLevel().ToString()]
                            .lessonPoints[DataManager.Instance.jalnenixKeyInt.idLesson.ToString()]);
                    }
                }
                else
                {
                    _score = 0;
                }
            }
        }

        _partItem.SetScorePart(_score);

        _partReport = _partItem;
    }

    /// <summary>
    /// Requests the game list for a part and hands the success flag to `callback`. When intro data
    /// is not downloaded, the part's intro game data is also fetched without being awaited.
    /// </summary>
    private async UniTaskVoid CallApiListGame(int idPart, System.Action<bool> callback)
    {
        // Input stays blocked while the game list loads; CallbackListGame unblocks it when the
        // list does not come.
        this.PostEvent(EventID.HOME_SHOW_BLOCK_INPUT, true);

        if(!DataManager.Instance.quanoLioConfig._isDownloadIntro)
        {
            IntroGamesController.GetGameDatasByPart(idPart).Forget();
        }

        bool _isDon = await APIRequest.instance.TaskGetListGame(idPart);
        callback(_isDon);
    }

    /// <summary>
    /// On success it clears the auto-next pause flag and leaves the scene. Input stays blocked,
    /// since the scene is being replaced.
    /// </summary>
    public void CallbackListGame(bool isDone)
    {
        // A failed call or one with no games list unblocks input and shows the network error.
        if (isDone && APIRequest.instance.dataListGame.games != null)
        {
            DataManager.Instance.jalnenixKeyBool.isPauseAutoNextPart = false;
            // A video-call part stores the first game's video URL and the lesson's unit id. It
            // then shows the loading circle and waits `TIME_LOADING` before loading the video-call
            // scene; other parts load the game scene immediately.
            if (DataManager.Instance._homePartData._isPartJalnenixCall)
            {
                DataManager.Instance.jalnenixKeyString.urlIxtaNixCall =
                    APIRequest.instance.dataListGame.games[0].jsonObj.video;
                DataManager.Instance.jalnenixKeyInt.idUnit = APIRequest.instance.dataListGame.info.lesson.unitId;
                this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);

                TaskUtil.Delay(this, () =>
                {
                    DEFINESchool.LoadScene(DEFINESchool.SCENE_VIDEO_CALL);
                }, DEFINESchool.TIME_LOADING);
            }
            else
            {
                this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);
                DEFINESchool.LoadScene(DEFINESchool.SCENE_GAME);
            }
        }
        else
        {
            this.PostEvent(EventID.HOME_SHOW_BLOCK_INPUT, false);
            this.PostEvent(EventID.SHOW_NETWORK_DISCONNECT, true);
        }
    }

    #endregion

    #region ====== CLICK_BUTTON ======

    /// <summary>
    /// Clears the selected lesson, part and related ids so that the next home load starts with no
    /// part to reopen (`GetData` tests `idPart`/`idLesson`). With the `TOPIC_LIST` source it leaves
    /// for the topic list; otherwise it switches back to the home panel.
    /// </summary>
    public void OnClickBackPart()
    {
        this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);
        DataManager.Instance._homePartData = null;
        DataManager.Instance._homeLessonCurrentSchool = new LessonInfoSchool();
        DataManager.Instance.jalnenixKeyBool.isIgnoreDisable = false;
        DataManager.Instance.ResetDataPart();
        DataManager.Instance.jalnenixKeyInt.idLesson = 0;
        DataManager.Instance.jalnenixKeyInt.idLiveClass = 0;
        DataManager.Instance.jalnenixKeyInt.idUnit = 0;
        APIRequest.instance.dataPart = null;
        if (DataManager.Instance.quanoLioConfig.sourceDataFrom == IxtaNix.SOURCE_DATA_FROM.TOPIC_LIST)
        {
            OnClickTopicList();
        }
        else
        {
            this.PostEvent(EventID.SHOW_LOADING_CIRCLE, false);
            this.PostEvent(EventID.HOME_SHOW_PART, false);
            this.PostEvent(EventID.HOME_SHOW_HOME, true);
            this.PostEvent(EventID.SHOW_BOTTOM_MENU, true);

            // Moves the guide back under `_canvasPopup` and hides it before the children of
            // `_transPanelPart` are destroyed.
            _guiding.transform.SetParent(_canvasPopup);
            _guiding.SetActive(false);

            if (_transPanelPart.childCount > 0)
            {
                // `Destroy` takes effect at the end of the frame, so destroying children while
                // iterating the transform does not disturb the loop.
                foreach (Transform child in _transPanelPart)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }

            // Emptying `_partList` lets `ShowListPart` build a fresh list for the next lesson.
            _partList.Clear();
            _partReport = null;
        }
    }

    /// <summary>
    /// Stores the clicked part's id, code, final and complete flags in `DataManager`, which the
    /// game and report screens read, and pauses auto-advance until `CallbackListGame` succeeds.
    /// </summary>
    public void OnClickPart(HomePartData _data)
    {
        SoundManager.instance.PlayFxSound("roadmap_onclick");
        DataManager.Instance.jalnenixKeyInt.idPart = _data._idPart;
        DataManager.Instance.jalnenixKeyString.part_Code = _data._partCode;
        DataManager.Instance.jalnenixKeyBool.isPartFinal = _data._isPartFinal;
        DataManager.Instance.jalnenixKeyBool.isPartComplete = _data._isCompletePart;
        DataManager.Instance.jalnenixKeyBool.isPauseAutoNextPart = true;

        // The report item responds only when active. It then fetches the lesson report and, after
        // `TIME_LOADING` with the loading circle shown, swaps the part panel for the report panel;
        // a failed request shows the network error.
        if (_data._isPartRepot)
        {
            if (!_data._isCurrentActive) return;

            StartCoroutine(APIRequest.instance.ApiLessonReport(
                DataManager.Instance.jalnenixKeyInt.idLesson.ToString(),
                isDone =>
                {
                    if (isDone)
                    {
                        this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);

                        TaskUtil.Delay(this, () =>
                        {
                            this.PostEvent(EventID.HOME_SHOW_PART, false);
                            this.PostEvent(EventID.HOME_SHOW_REPORT, true);
                            this.PostEvent(EventID.SHOW_LOADING_CIRCLE, false);
                        }, DEFINESchool.TIME_LOADING);
                    }
                    else
                    {
                        this.PostEvent(EventID.SHOW_NETWORK_DISCONNECT, true);
                    }
                }));
        }
        else
        {
            // Only completed or current parts open; any other part resets `idPart` to 0. The game
            // list is requested with the id in `DataManager.Instance._homePartData`, not with the
            // id in `_data`.
            if (_data._isCompletePart || _data._isCurrentActive)
            {
                // In the editor, the mute check is skipped and the game list is loaded directly.
                if (Define.isEditor())
                {
                    CallApiListGame(DataManager.Instance._homePartData._idPart, CallbackListGame).Forget();
                    return;
                }

                if (Define.isiOS())
                {
                    // On a muted iOS device, a popup is shown, and its button (third child of the
                    // popup's first child) continues to the game list. Listeners are removed first
                    // so that this handler is the only one on that button.
                    if (detector.isMuted)
                    {
                        GameObject _popup = Instantiate(_popupMuteiOS, _canvasPopup);

                        _popup.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                        _popup.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            _popup.GetComponent<ColorCamera>()?.ResetColor();
                            Destroy(_popup);
                            CheckPermissionMicro();
                        });

                        SoundManager.instance.PlayFxSound(SoundManager.instance.BM_CAI_DAT_QUYEN);
                    }
                    else
                    {
                        CheckPermissionMicro();
                    }
                }
                else
                {
                    CheckPermissionMicro();
                }
            }
            else
            {
                DataManager.Instance.jalnenixKeyInt.idPart = 0;
            }
        }
    }

    /// <summary>
    /// Waits one frame, then passes the fixed value 2 to `action`.
    /// </summary>
    IEnumerator CheckPermissionCamera(System.Action<int> action)
    {
        yield return null;
        action(2);
    }

    /// <summary>
    /// Goes straight to loading the game list for `DataManager`'s current part; no permission query
    /// happens here.
    /// </summary>
    private void CheckPermissionMicro()
    {
        CallApiListGame(DataManager.Instance._homePartData._idPart, CallbackListGame).Forget();
    }

    private void OpenSettings()
    {
    }

    void CallOpenSettings() => OpenSettings();

    /// <summary>
    /// Resets the source to `NONE` before changing scene, so a later home load takes the unit-list
    /// path in `GetData` instead of the topic-list path.
    /// </summary>
    public void OnClickTopicList()
    {
        DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.NONE;
        DEFINESchool.LoadScene(DEFINESchool.SCENE_ALL_LESSON);
    }

    /// <summary>
    /// Resets the source to `NONE` for the same reason as `OnClickTopicList`, then opens the level
    /// selection scene.
    /// </summary>
    public void OnClickListLevel()
    {
        DataManager.Instance.quanoLioConfig.sourceDataFrom = IxtaNix.SOURCE_DATA_FROM.NONE;
        DEFINESchool.LoadScene(DEFINESchool.SCENE_LEVEL);
    }

    /// <summary>
    /// Fetches the tutorial only once and reuses `APIRequest`'s cached copy afterwards. The guide
    /// opens only if the fetch succeeds and returns data; otherwise nothing is shown.
    /// </summary>
    public void OnClickLearnGuide()
    {
        if (APIRequest.instance.dataTutorialSchool == null)
        {
            APIRequest.instance.TaskGetTutorialSchool(DataManager.Instance._homeLessonCurrentSchool._id,
                _isDone =>
                {
                    if (_isDone)
                    {
                        if (APIRequest.instance.dataTutorialSchool.data != null)
                        {
                            this.PostEvent(EventID.HOME_SHOW_LEARN_GUIDE);
                        }
                    }
                }).Forget();
        }
        else
        {
            this.PostEvent(EventID.HOME_SHOW_LEARN_GUIDE);
        }
    }

    #endregion

    #region ====== VOTE_ENERGY ======

    /// <summary>
    /// A pending vote is stored as a comma-separated string, and its first two fields are resent.
    /// The key is deleted only on success, so a failed send is retried on the next start. A stored
    /// string with no comma throws `IndexOutOfRangeException` at `_data[1]`.
    /// </summary>
    void OnResendVoteEnergy()
    {
        if (PlayerPrefs.HasKey(DEFINESchool.JSON_ENERGY))
        {
            string[] _data = PlayerPrefs.GetString(DEFINESchool.JSON_ENERGY).Split(',');
            APIRequest.instance.TaskUpdateEnergyVote(_data[0], _data[1], (_isDone) =>
            {
                if (_isDone)
                {
                    PlayerPrefs.DeleteKey(DEFINESchool.JSON_ENERGY);
                }
            }).Forget();
        }
    }

    /// <summary>
    /// One-shot popup: the flag is cleared before the event is posted, so the vote popup appears
    /// once per time the flag is set.
    /// </summary>
    void ShowVoteEnergy()
    {
        if (DataManager.Instance.quanoLioConfig._isShowPopupVoteEnergy)
        {
            DataManager.Instance.quanoLioConfig._isShowPopupVoteEnergy = false;
            this.PostEvent(EventID.HOME_SHOW_VOTE_ENERGY);
        }
    }

    #endregion
}
    }
