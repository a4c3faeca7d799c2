using UnityEngine;
using System.Collections;
using System;
using Newtonsoft.Json;
using AssetBundles;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using pk.andexhandler;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using Lean.Localization;
using Cysharp.Threading.Tasks.Triggers;
using QuanoLio;
using System.Collections.Generic;
using IxtaNix;
using static QuanoLio.DEFINESchool;

public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// The one live instance, claimed by the first Awake to run; other code reaches the stored
    /// replies through it.
    /// </summary>
    public static APIRequest instance;

    public TimeCurrentInfo timeCurrentInfo;
    
    // Bài học L1, L2
    public DataHome dataHome;
    /// <summary>
    /// Unit and lesson data, replaced by the unit-list calls on a successful reply and by the
    /// school unit call from its PlayerPrefs copy when the request fails.
    /// </summary>
    public DataUnit dataUnit;
    /// <summary>
    /// Part list of the last lesson asked for by ApiGetListPart or ApiGetListPartClass; both
    /// replace it on any successful reply, even one with no parts.
    /// </summary>
    public DataPart dataPart;
    public DataPart dataPartBackgroundLessonNext;
    public DataCMS dataConfig;
    public DataPackage dataPackage;
    public BuyPackage buyPackage;
    public DataPartDetail dataListGame;
    public ProfileUser profileUser;
    public DataShareImage dataShareImage;
    public LessonReport lessonReport;
    public TeacherComment teacherComment;
    public DataListDevice dataListDevice;

    public List<DataListStickerTopic> dataListStickerTopic;
    public DataGetUserSeting dataGetUserSeting;

    public DataGameLiveClass dataGameLiveClass;
    public DataListInfoLiveClass dataListInfoLiveClass;
    public RankingLiveClass rankingLiveClass;
    public ReactInfo reactInfo;
    public NotifyMKT notifyMKT;
    public PopupList popupMKTList;
    public PopupList popupMKTListClass;
    public UserInfo userInfo;
    public UpPoint upPoint;
    public ProfileData profileData;
    public UserData userData;
    /// <summary>
    /// Filled only by ApiGetTuDongAm; a failed request leaves the previous value in place.
    /// </summary>
    public TuDongAm jsonTuDongAm;
    public MHBLData mhblData;

    // Bài học Math
    public DataCategories dataCategories;
    public CategoryListByType categoryDataList;
    public CategoryListGame categoryListGame;

    //Unit Math
    public DataUnitMath dataUnitMath;
    public DataPartMath dataPartMath;
    /// <summary>
    /// Replaced by ApiGetListLevel_MATH on every successful reply, with no check for an empty body.
    /// </summary>
    public DataLevelMath dataLevelMath;

    //Report Math
    public MathReportInfo mathReportInfo;
    public List<DataListStickerTopic> listStickerTopicsMath;

    //Shop new
    public ThemeResponse themeInApp;

    public LessonOverview lessonOverview;
    public SwapPartConfig swapPartConfig;
    public ThumbsByFlow thumbsByFlow;
    private PartImagesL1New partImagesL1New;

    public BannerIxtaNix bannerIxtaNix;
    public ShopIxtaNix shopIxtaNix;

    /// <summary>
    /// Set by ApiGetWeeklyClass; a failed or timed-out call keeps the earlier value.
    /// </summary>
    public UserCurrentWeek currentLevelAndWeek;
    /// <summary>
    /// Set by ApiGetWeeklyClassByIndex, and only on a successful reply.
    /// </summary>
    public WeekIndexByLevel weekIndexByLevel;
    public DataUnit allUnit;

    public BannerIxtaNix bannerIxtaNixFlashSale;
    public ShopIxtaNix shopIxtaNixFlashSale;

    //SCHOOL
#region school
    
    public School_PartInfo school_PartInfo;
    public DataTutorialSchool dataTutorialSchool;

#endregion

    /// <summary>
    /// Filled once in Start from IsTablet and not changed afterwards by the code here.
    /// </summary>
    private bool isIpadAndTablet;

    public int CategoryExerciseID { get; set; }
    public string CategoryURL { get; set; }

    /// <summary>
    /// Device and platform strings gathered in Start and sent as request headers; they stay null
    /// until Start has run.
    /// </summary>
    [HideInInspector] public string deviceID, deviceName, deviceModel, ramdevice, screenSize, openGL_ES_Versions, osSystem, deviceOS, platform;

    [HideInInspector] public bool isFailedValidateToken = false;

    /// <summary>
    /// Time the app last lost focus; it stays null until the first loss, so OnApplicationFocus
    /// ignores a focus gain that had no loss before it.
    /// </summary>
    private DateTime? lastMinimize = null;

    private bool isPartClassifyEnglish;
    private bool isPartClassifyMath;

    /// <summary>
    /// Keeps one instance alive across scene loads: the first Awake claims instance and marks its
    /// GameObject DontDestroyOnLoad, and any later copy destroys only this component, leaving its
    /// GameObject in place.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Collects the device details once and then starts the config request without awaiting it. The
    /// fields must be filled first, because TaskGetConfig is handed deviceID and platform, and
    /// later requests read the same fields for their headers.
    /// </summary>
    void Start()
    {
        // From here on only one touch is tracked across the whole app.
        Input.multiTouchEnabled = false;
        deviceID = GetDeviceID();
        // Keeps only ASCII letters and digits; for example, a device called My Phone-2 becomes
        // MyPhone2.
        deviceName = RegexInvalidCharacter(UnityEngine.SystemInfo.deviceName);
        deviceModel = SystemInfo.deviceModel;
        ramdevice = SystemInfo.systemMemorySize.ToString();
        screenSize = Screen.currentResolution.ToString();
        openGL_ES_Versions = SystemInfo.graphicsDeviceVersion;
        osSystem = SystemInfo.operatingSystem;
        deviceOS = GetPlatform();
        platform = Application.platform.ToString();
        isIpadAndTablet = IsTablet();
        // Forget starts the task fire-and-forget, so Start returns at once and does not see the
        // task's result.
        TaskGetConfig(deviceID, GetGenderString(), GetSubTitleValue(), platform).Forget();
    }

    /// <summary>
    /// Removes every character outside 0-9, a-z and A-Z; a name made only of symbols or spaces
    /// becomes an empty string.
    /// </summary>
    private string RegexInvalidCharacter(string value)
    {
        return Regex.Replace(value, @"[^0-9a-zA-Z]", "");
    }

    /// <summary>
    /// Restarts the app flow after a long absence: losing focus stamps lastMinimize, and regaining
    /// focus more than 7200 seconds later sends the user back to the splash scene.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus == false)
        {
            lastMinimize = DateTime.Now;
        }
        else if (lastMinimize != null)
        {
            // 7200 seconds is two hours; for example, returning after 7201 seconds reloads, while
            // returning after 7199 seconds does nothing.
            if (DateTime.Now.Subtract((DateTime)lastMinimize).TotalSeconds > 7200)
            {
                // In landscape, nextScene is set first so that the main loading scene moves on to
                // the splash scene; any other orientation loads the splash scene directly.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                {
                    ShowLoadingController.nextScene = Define.SCENE_SPLASH;
                    Define.loadScene(Define.SCENE_SHOW_LOADING_MAIN);
                }
                else
                    Define.loadScene(Define.SCENE_SPLASH);
            }
        }
    }

    /// <summary>
    /// Fetches one exercise's game data, stores it in dicData under the exercise ID string, and
    /// gives the caller the media URL to play. The callback receives (success, exerciseID, url); on
    /// failure the URL is an empty string and dicData is left unchanged.
    /// </summary>
    public IEnumerator ApiGetGameInfo(int exerciseID, Action<bool, int, string> callback)
    {
        WWWForm form = new WWWForm();

        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_JSON_GAME, form))
        {
            www.SetRequestHeader("exerciseid", exerciseID.ToString());
            // Thirty-second limit for the whole request.
            www.timeout = 30;
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_JSON_GAME);
                callback(false, exerciseID, "");
            }
            else
            {
                DataGame dataGame = new DataGame();
                dataGame = JsonConvert.DeserializeObject<DataGame>(www.downloadHandler.text);
                // A repeated request for the same exercise overwrites the earlier entry instead of
                // throwing on a duplicate key.
                if(!dicData.ContainsKey(exerciseID.ToString())){
                    dicData.Add(exerciseID.ToString(), dataGame.data);
                }else{
                    dicData[exerciseID.ToString()] = dataGame.data;
                }
                // The URL is chosen in this order: if pack_file is non-empty, pack_file_window is
                // returned; otherwise, if the Sub_UnSub preference is "1" and sub_video is
                // non-empty, sub_video is returned; otherwise video is. For example, with no pack
                // file, Sub_UnSub set to "1" and an empty sub_video, the plain video URL is used.
                string url = "";
                if (!string.IsNullOrEmpty(dataGame.data.pack_file))
                {
                    url = dataGame.data.pack_file_window;
                }
                else if (PlayerPrefs.GetString("Sub_UnSub", "0").Equals("1") && !string.IsNullOrEmpty(dataGame.data.sub_video))
                {
                    url = dataGame.data.sub_video;
                }
                else
                {
                    url = dataGame.data.video;
                }
                callback(true, exerciseID, url);
            }
        }
    }

    /// <summary>
    /// Loads the level list into dataHome and reports through the callback whether levels arrived.
    /// On a network or HTTP error it calls SetProductInfoCache before reporting false, and dataHome
    /// is left as it was.
    /// </summary>
    public IEnumerator ApiGetListLevel(Action<bool> callback)
    {

        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL, form))
        {
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            // A fixed level count of 5, the same as the class variant; the school variant asks for
            // 3.
            www.SetRequestHeader("levelcount", "5");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL);
                SetProductInfoCache();
                callback(false);
            }
            else
            {
                // dataHome is replaced before the body is checked, so even a "{}" reply discards
                // the previous list.
                dataHome = new DataHome();
                string jsonString = www.downloadHandler.text;
                // A body of exactly "{}" is treated as no data: dataHome stays a fresh empty
                // object and the callback gets false.
                if (jsonString != "{}")
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(jsonString);

                    List<Level> levels = dataHome.data;
                    // Sorts the list in place by ascending levelId, so ids 3, 1, 2 come out as 1,
                    // 2, 3; the assignment below stores the same list object back.
                    levels.Sort((x, y) => x.levelId.CompareTo(y.levelId));
                    dataHome.data = levels;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as ApiGetListLevel against the class endpoint, with the product header added;
    /// success and failure handling, including the SetProductInfoCache call, are the same.
    /// </summary>
    public IEnumerator ApiGetListLevelClass(Action<bool> callback)
    {

        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL_CLASS, form))
        {
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("levelcount", "5");
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL_CLASS);
                SetProductInfoCache();
                callback(false);
            }
            else
            {
                dataHome = new DataHome();
                string jsonString = www.downloadHandler.text;
                // Same rule as the plain level list: an exact "{}" body leaves dataHome empty and
                // the callback gets false.
                if (jsonString != "{}")
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(jsonString);

                    List<Level> levels = dataHome.data;
                    levels.Sort((x, y) => x.levelId.CompareTo(y.levelId));
                    dataHome.data = levels;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }

    /// <summary>
    /// Loads the school level list and keeps an offline copy: each successful reply other than "{}"
    /// is saved as raw JSON under JSON_LEVEL_OFFLINE, and both a failed request and an exact "{}"
    /// reply fall back to that copy. The callback gets false only when neither fresh data nor a
    /// saved copy exists; a load from the copy reports true just like a fresh one.
    /// </summary>
    public IEnumerator ApiGetListLevelSchool(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL_SCHOOL, form))
        {
            // Only the level count and product headers are sent; no gender, subtitle, language or
            // device headers go with this call.
            www.SetRequestHeader("levelcount", "3");
            www.SetRequestHeader("product", "babischool");

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL_SCHOOL);
                // The saved JSON is parsed and sorted the same way as a fresh reply, since it was
                // stored before sorting.
                if (PlayerPrefs.HasKey(DEFINESchool.JSON_LEVEL_OFFLINE))
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(PlayerPrefs.GetString(DEFINESchool.JSON_LEVEL_OFFLINE));
                    List<Level> levels = dataHome.data;
                    levels.Sort((x, y) => x.levelId.CompareTo(y.levelId));
                    dataHome.data = levels;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                dataHome = new DataHome();
                string jsonString = www.downloadHandler.text;
                if (jsonString != "{}")
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(jsonString);
                    // The raw text is saved only after it has parsed, so a reply that throws
                    // during deserialization stops the coroutine before it reaches the cache.
                    PlayerPrefs.SetString(DEFINESchool.JSON_LEVEL_OFFLINE, jsonString);
                    List<Level> levels = dataHome.data;
                    levels.Sort((x, y) => x.levelId.CompareTo(y.levelId));
                    dataHome.data = levels;
                    callback(true);
                }
                else if (PlayerPrefs.HasKey(DEFINESchool.JSON_LEVEL_OFFLINE))
                {
                    dataHome = JsonConvert.DeserializeObject<DataHome>(PlayerPrefs.GetString(DEFINESchool.JSON_LEVEL_OFFLINE));
                    List<Level> levels = dataHome.data;
                    levels.Sort((x, y) => x.levelId.CompareTo(y.levelId));
                    dataHome.data = levels;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
        }
    }

    /// <summary>
    /// Loads the math level list into dataLevelMath, with the level count chosen by the caller and
    /// sent as a string header. Unlike the other level calls, any successful body, including "{}",
    /// is deserialized and reported as true; on failure SetMathProductInfoCache runs before false
    /// is reported.
    /// </summary>
    public IEnumerator ApiGetListLevel_MATH(string levelCount, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_LEVEL_MATH, form))
        {
            www.SetRequestHeader("levelcount", levelCount);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_LEVEL_MATH);
                SetMathProductInfoCache();
                callback(false);
            }
            else
            {
                dataLevelMath = JsonConvert.DeserializeObject<DataLevelMath>(www.downloadHandler.text);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Looks up the words passed in listDA, sent as the word header, and stores the reply in
    /// jsonTuDongAm as a map from each returned key to a TrueFalse value. There is no callback, so
    /// callers learn the result only by waiting on the coroutine and reading the field; errors are
    /// only logged.
    /// </summary>
    public IEnumerator ApiGetTuDongAm(string listDA)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post("https://api.lessons-app.example/api/wordsInfo", form))
        {
            www.SetRequestHeader("word", listDA);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                jsonTuDongAm = new TuDongAm();
                jsonTuDongAm.tuDongAmIspeak = new Dictionary<string, TrueFalse>();
                string data = www.downloadHandler.text;
                jsonTuDongAm.tuDongAmIspeak = JsonConvert.DeserializeObject<Dictionary<string, TrueFalse>>(data);
            }
        }
    }

    /// <summary>
    /// Loads the units and lessons of one level into dataUnit and calls back with (success,
    /// idLevel). profileUser must already be set, since its version flag is read before the request
    /// is built. On failure the success value comes from CanUseLevelInfoCache(idLevel), so true can
    /// mean that cached level data is usable rather than that fresh data arrived; dataUnit is not
    /// touched in that case.
    /// </summary>
    public IEnumerator ApiGetListUnitAndLesson(int idLevel, Action<bool, int> callback)
    {
        var form = new WWWForm();
        // The only body field is this version flag, written as the text true or false.
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_UNIT, "POST"))
        {
            // The request is built with the plain constructor, which has no upload handler, so the
            // form bytes go through a raw handler with the urlencoded content type set by hand.
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("id", idLevel.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);


            // The user id header is added only for a stored id above zero; with no saved id the
            // default -1 leaves it out, and so does a stored 0.
            var myUserId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            if (myUserId > 0)
            {
                www.SetRequestHeader("userid", myUserId.ToString());
            }

            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("is_tutor", GetTutorUserType());
            www.SetRequestHeader("lang", GetLanguageString());
            // A constructor-built request has no download handler of its own; without this buffer
            // the reply text read below would not be available.
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT);
                bool canUseCacheData = CanUseLevelInfoCache(idLevel);
                callback(canUseCacheData, idLevel);
            }
            else
            {
                dataUnit = new DataUnit();
                string data = www.downloadHandler.text;
                // JSON nulls leave the matching DataUnit members at their defaults, and JSON
                // members with no matching property are skipped instead of failing the parse.
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnit = JsonConvert.DeserializeObject<DataUnit>(data, settings);
                callback(true, idLevel);
            }
        }
    }

    /// <summary>
    /// Class version of the unit list, with the same body, headers and failure rule as
    /// ApiGetListUnitAndLesson, plus isvip from Define.isVipClass, the profile's user id and the
    /// product header. DataManager.Instance.jalnenixKeyProfile must be set, because its userId is
    /// sent on every call here.
    /// </summary>
    public IEnumerator ApiGetListUnitClass(int idLevel, Action<bool, int> callback)
    {
        var form = new WWWForm();
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_UNIT_CLASS, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("id", idLevel.ToString());
            www.SetRequestHeader("isvip", Define.isVipClass() ? "1" : "0");
            www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId);
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("is_tutor", GetTutorUserType());
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT_CLASS);
                bool canUseCacheData = CanUseLevelInfoCache(idLevel);
                callback(canUseCacheData, idLevel);
            }
            else
            {
                dataUnit = new DataUnit();
                string data = www.downloadHandler.text;
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnit = JsonConvert.DeserializeObject<DataUnit>(data, settings);
                callback(true, idLevel);
            }
        }
    }

    /// <summary>
    /// School version of the unit list, which keeps its own offline copy: every successful reply is
    /// saved raw under JSON_ALL_LESSON_OFFLINE after parsing, and a failed request reloads that
    /// copy into dataUnit and reports true. The callback gets false only when the request fails and
    /// no copy exists. The copy sits under one key whatever idLevel is asked for, so it holds the
    /// reply of the last successful call, for whichever level that was.
    /// </summary>
    public IEnumerator ApiGetListUnitSchool(int idLevel, Action<bool, int> callback)
    {
        var form = new WWWForm();
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_UNIT_AND_LESSON_SCHOOL, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("id", idLevel.ToString());
            www.SetRequestHeader("isvip", Define.isVipClass() ? "1" : "0");
            www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId);
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("is_tutor", GetTutorUserType());
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT_AND_LESSON_SCHOOL);
                if (PlayerPrefs.HasKey(DEFINESchool.JSON_ALL_LESSON_OFFLINE))
                {
                    string data = PlayerPrefs.GetString(DEFINESchool.JSON_ALL_LESSON_OFFLINE);
                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };
                    // The saved reply is parsed with the same null and member settings as a fresh
                    // one.
                    dataUnit = JsonConvert.DeserializeObject<DataUnit>(data, settings);
                    callback(true, idLevel);
                }
                else
                {
                    callback(false, idLevel);
                }
            }
            else
            {
                dataUnit = new DataUnit();
                string data = www.downloadHandler.text;
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnit = JsonConvert.DeserializeObject<DataUnit>(data, settings);
                PlayerPrefs.SetString(DEFINESchool.JSON_ALL_LESSON_OFFLINE, data);
                callback(true, idLevel);
            }
        }
    }

    /// <summary>
    /// Asks for the user's current level and week and returns true once currentLevelAndWeek has
    /// been replaced and the three weekly helpers have run after it. It returns false on a network
    /// or HTTP error, including the five-second timeout, and then neither the field nor the helpers
    /// are touched.
    /// </summary>
    public async UniTask<bool> ApiGetWeeklyClass()
    {
        var form = new WWWForm();
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_GET_WEEKLY_CLASS, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId);
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            // A five-second limit, shorter than the twenty seconds used by the unit and part
            // calls.
            www.timeout = 5;
            // UniTask throws UnityWebRequestException when a request fails; catching it here lets
            // the error flags below decide the result, so the method returns false instead of
            // throwing.
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_WEEKLY_CLASS);
                return false;
            }
            else
            {
                currentLevelAndWeek = new UserCurrentWeek();
                string data = www.downloadHandler.text;
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                // The helpers are called in this order only after the field is set, so they run
                // only on a successful reply.
                currentLevelAndWeek = JsonConvert.DeserializeObject<UserCurrentWeek>(data, settings);
                GetListLessonWeekly();
                GetMaxLessonIndexWeekly();
                GetEndLessonIndexWeekly();
                return true;
            }
        }
    }

    /// <summary>
    /// Same request pattern as ApiGetWeeklyClass against the weekly index endpoint; the reply goes
    /// into weekIndexByLevel, and then the same three helpers run in the same order. Parsing here
    /// uses default serializer settings, so a JSON null is written into a member instead of being
    /// skipped.
    /// </summary>
    public async UniTask<bool> ApiGetWeeklyClassByIndex()
    {
        var form = new WWWForm();
        form.AddField("isNewVersionOver2024", profileUser.is_new_version_over2024 ? "true" : "false");
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_GET_WEEKLY_INDEX_CLASS, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(form.data);
            www.uploadHandler.contentType = "application/x-www-form-urlencoded";
            www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId);
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 5;
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_WEEKLY_INDEX_CLASS);
                return false;
            }
            else
            {
                weekIndexByLevel = JsonConvert.DeserializeObject<WeekIndexByLevel>(www.downloadHandler.text);
                GetListLessonWeekly();
                GetMaxLessonIndexWeekly();
                GetEndLessonIndexWeekly();
                return true;
            }
        }
    }

    /// <summary>
    /// Loads the units of one math level into dataUnitMath. Unlike the other unit calls, the caller
    /// supplies gender, subtitle, platform, device id and user id, and the level id travels as a
    /// string. The platform parameter hides the field of the same name, so the header carries the
    /// caller's value. On a request error the success value in the callback comes from
    /// CanUseLevelInfoMathCache.
    /// </summary>
    public IEnumerator ApiGetListUnitAndLesson_MATH(string idLevel, string gender, string subtitle, string platform, string deviceid, string userid, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_UNIT_MATH, form))
        {
            www.SetRequestHeader("id", idLevel);
            // This call uses Define.isUserVip, where the class and school unit calls use
            // Define.isVipClass.
            www.SetRequestHeader("isvip", Define.isUserVip() ? "1" : "0");
            www.SetRequestHeader("gender", gender);
            www.SetRequestHeader("subtitle", subtitle);
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("lang", GetLanguageString());
            // When the network check fails the callback fires here once and no request is sent.
            if (Define.isNetworkError())
            {
                callback(false, idLevel.ToString());
                yield break;
            }
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_UNIT_MATH);
                bool canUseCacheData = CanUseLevelInfoMathCache(idLevel);
                callback(canUseCacheData, idLevel.ToString());
            }
            else
            {
                dataUnitMath = new DataUnitMath();
                string data = www.downloadHandler.text;
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                dataUnitMath = JsonConvert.DeserializeObject<DataUnitMath>(data, settings);
                callback(true, idLevel.ToString());
            }
        }
    }

    /// <summary>
    /// Loads the parts of one lesson into dataPart, registers each part in the shared
    /// LessonAndPartIdentity.partIdentity list, and then marks resources as done for parts already
    /// downloaded. The callback gets false only on a request error; a reply with no parts still
    /// reports true.
    /// </summary>
    public IEnumerator ApiGetListPart(int idLesson, Action<bool> callback)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_PART, "POST"))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string data = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(data);
                // A null or empty reply skips registration, but the done-check pass below still
                // runs over the shared list.
                if (dataPart != null && dataPart.parts != null && dataPart.parts.Count > 0)
                {
                    for (int i = 0; i < dataPart.parts.Count; i++)
                    {
                        // Each new entry starts with its data and resources marked not done and
                        // with an empty step list.
                        PartResourcesStatus partStatus = new PartResourcesStatus()
                        {
                            partIdentity = dataPart.parts[i].id,
                            statusDoneDataPart = false,
                            statusDoneResources = false,
                            listStepsId = new List<int>(),
                            currentPartCode = dataPart.parts[i].partCode
                        };
                        // Entries are matched by part id; when the id is already in the shared
                        // list, the existing entry is kept and the new one is dropped, so this
                        // call never adds a second entry for an id.
                        bool canAddPartIdentity = true;
                        for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                        {
                            if (LessonAndPartIdentity.partIdentity[j].partIdentity == partStatus.partIdentity)
                            {
                                canAddPartIdentity = false;
                                break;
                            }
                        }
                        if (canAddPartIdentity)
                        {
                            LessonAndPartIdentity.partIdentity.Add(partStatus);
                        }
                    }
                }
                // This pass covers the whole shared list, not just this lesson's parts, so entries
                // left from earlier lessons are checked again; it only sets statusDoneResources to
                // true and never back to false.
                for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
                {
                    //if PartIdentity Download ngam already
                    if (isDownloadNgamAlready(LessonAndPartIdentity.partIdentity[i].partIdentity))
                    {
                        LessonAndPartIdentity.partIdentity[i].statusDoneResources = true;
                    }
                }
                callback(true);
            }
        }
    }

    /// <summary>
    /// Weekly-class version of ApiGetListPart: besides registering each part in the shared list, it
    /// flags the final part and the call parts and starts caching every non-call part through
    /// GetListPartTrial. The callback gets false only on a request error.
    /// </summary>
    public IEnumerator ApiGetListPartClass(int idLesson, Action<bool> callback)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_PART_WEEKLY, "POST"))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART_WEEKLY);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string data = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(data);
                // finalPartId ends up as the id of the last part whose index is not a call part; it
                // stays 0 if every part is one.
                int finalPartId = 0;
                if (dataPart != null && dataPart.parts != null && dataPart.parts.Count > 0)
                {
                    // Walks backwards from the last index; for example, with five parts where the
                    // check is true for index 4 only, parts[3].id becomes finalPartId. The check
                    // is made on the index, not on the part's own data.
                    for (int j = dataPart.parts.Count - 1; j >= 0; j--)
                    {
                        if (!DEFINE.isJalnenixCall(j))
                        {
                            finalPartId = dataPart.parts[j].id;
                            break;
                        }
                    }
                    for (int i = 0; i < dataPart.parts.Count; i++)
                    {
                        PartResourcesStatus partStatus = new PartResourcesStatus()
                        {
                            partIdentity = dataPart.parts[i].id,
                            statusDoneDataPart = false,
                            statusDoneResources = false,
                            listStepsId = new List<int>(),
                            currentPartCode = dataPart.parts[i].partCode
                        };
                        // Because of the shared-list rule below, these flags reach the list only
                        // when the part id is new; an entry already present from an earlier call
                        // keeps its old flags.
                        if (partStatus.partIdentity == finalPartId)
                        {
                            partStatus.isPartFinal = true;
                        }
                        // isJalnenixCall uses the same index check that picked finalPartId above.
                        if (DEFINE.isJalnenixCall(i))
                        {
                            partStatus.isJalnenixCall = true;
                        }
                        bool canAddPartIdentity = true;
                        for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                        {
                            if (LessonAndPartIdentity.partIdentity[j].partIdentity == partStatus.partIdentity)
                            {
                                canAddPartIdentity = false;
                                break;
                            }
                        }
                        if (canAddPartIdentity)
                        {
                            LessonAndPartIdentity.partIdentity.Add(partStatus);
                        }
                        // Only non-call parts are pre-cached: index 0 as the trial part, the
                        // finalPartId part as the final one, and the rest as middle parts.
                        if (!DEFINE.isJalnenixCall(i))
                        {
                            // When index 0 is the only non-call part it is also finalPartId, but
                            // the i == 0 branch is tested first, so that part is cached as a trial
                            // part and not as a final one.
                            if (i == 0)
                            {
                                //bắt đầu caching trial part
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, true, false);
                            }
                            else if (dataPart.parts[i].id == finalPartId)
                            {
                                //bắt đầu caching final part
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, false, true);
                            }
                            else
                            {
                                //bắt đầu caching chặn giữa part
                                GetListPartTrial(dataPart.parts[i].id, dataPart.parts[i].partCode, false, false);
                            }
                        }
                    }
                }
                // As in ApiGetListPart, this pass runs over the whole shared list and only sets
                // statusDoneResources to true.
                for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
                {
                    //if PartIdentity Download ngam already
                    if (isDownloadNgamAlready(LessonAndPartIdentity.partIdentity[i].partIdentity))
                    {
                        LessonAndPartIdentity.partIdentity[i].statusDoneResources = true;
                    }
                }
                callback(true);
            }
        }
    }
}
