using System;
using System.Collections;
using System.Linq;
using Cysharp.Threading.Tasks;
using Lean.Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The rest of APIRequest: the request values every call sends, the school calls that
/// IntroGamesController, HomeManagerSchool and PanelVoteEnergy make, and the profile checks
/// behind the reminders.
/// </summary>
public partial class APIRequest : MonoBehaviour
{
    #region request values

    private string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>The "lang" header: the two-letter code of the app's current language.</summary>
    private string GetLanguageString()
    {
        switch (LeanLocalization.CurrentLanguage)
        {
            case "English": return "en";
            case "Thai": return "th";
            case "Indonesian": return "id";
            case "Spanish": return "es";
            case "Portuguese": return "pt";
            default: return "vi";
        }
    }

    public string GetGenderString()
    {
        return PlayerPrefs.GetInt("Gender", 0).ToString();
    }

    /// <summary>"1" while the learner has subtitles on (the same switch ApiGetGameInfo reads).</summary>
    private string GetSubTitleValue()
    {
        return PlayerPrefs.GetString("Sub_UnSub", "0");
    }

    private string GetUserIdString()
    {
        return PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, 0).ToString();
    }

    private string GetProfileIdString()
    {
        return PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, 0).ToString();
    }

    private string GetTokenString()
    {
        return PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
    }

    /// <summary>The token of an account made on this device that has not signed in yet (ApiCreateNewUser).</summary>
    private string GetTokenStringTemp()
    {
        return DataManager.Instance.jalnenixKeyProfile.token;
    }

    /// <summary>The L1 flow the learner was placed in: easy or hard.</summary>
    public string GetCurrentFlow()
    {
        return PlayerPrefs.GetString(DataInfo.KEY_L1_TYPE, DataInfo.TYPE_L1_EASY);
    }

    /// <summary>"1" when the signed-in account is a tutor's; learners' accounts only here.</summary>
    private string GetTutorUserType()
    {
        return "0";
    }

    #endregion

    #region class weeks

    /// <summary>The lessons of the class level are the units just loaded.</summary>
    private void GetListLessonWeekly()
    {
        allUnit = dataUnit;
    }

    /// <summary>The week the class has reached: the last week of the loaded units.</summary>
    private void GetMaxLessonIndexWeekly()
    {
        DataManager.Instance.ixtaNixConfig.week = allUnit?.data?.Count > 0 ? allUnit.data.Max(x => x.info.weekIndex) : 0;
    }

    /// <summary>The week shown is the week reached, unless the learner picked another.</summary>
    private void GetEndLessonIndexWeekly()
    {
        if (DataManager.Instance.ixtaNixConfig.weekSelected == 0)
        {
            DataManager.Instance.ixtaNixConfig.weekSelected = DataManager.Instance.ixtaNixConfig.week;
        }
    }

    /// <summary>Fetches a class part's games in the background, so the trial, middle or final part opens at once.</summary>
    private void GetListPartTrial(int partId, string partCode, bool isTrial, bool isFinal)
    {
        Debug.Log("Caching part " + partId + " " + partCode + (isTrial ? " (trial)" : isFinal ? " (final)" : ""));
        TaskGetListGameNgam(partId).Forget();
    }

    #endregion

    #region reminders

    private async UniTask NotifyScheduleTask(string key)
    {
        Debug.Log("Reminder scheduled: " + key);
        await UniTask.Yield();
    }

    private async UniTask NotifyCancelTask(string key)
    {
        Debug.Log("Reminder cancelled: " + key);
        await UniTask.Yield();
    }

    private bool IsCompletedFirstLesson()
    {
        return Define.isCompleteFreeTrialLesson();
    }

    /// <summary>True once any lesson of maths level 1 is finished.</summary>
    private bool IsCompletedFirstMathLesson()
    {
        string levelId = Define.getLevelIdByLevelMath(1).ToString();
        return !IsNewProfile() && profileUser.data.levelInfos.ContainsKey(levelId)
            && profileUser.data.levelInfos[levelId].lessonFinished.Count > 0;
    }

    /// <summary>A profile with no progress on any level yet.</summary>
    private bool IsNewProfile()
    {
        return profileUser?.data?.levelInfos == null || profileUser.data.levelInfos.Count == 0;
    }

    private bool IsInCurrentFirstLesson()
    {
        return !IsCompletedFirstLesson();
    }

    private bool IsVIPUser()
    {
        return Define.isUserVip();
    }

    public bool IsVIPClass()
    {
        return Define.isVipClass();
    }

    public bool IsVIPMath()
    {
        return Define.isUserVipMath();
    }

    private bool IsUserHasPhone()
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString(DataInfo.KEY_ATTACH_PHONE, ""));
    }

    private bool IsUpdatedGender()
    {
        return PlayerPrefs.HasKey("Gender");
    }

    private bool IsRegisteredMHBL()
    {
        return Define.isRegisterMHBLForm3Local();
    }

    /// <summary>L1 is complete when every lesson of the new L1 course is finished.</summary>
    private bool IsCompletedL1()
    {
        var lessons = DataManager.Instance.jalnenixConfigL1.listLessonIDForL1New;
        var levelInfos = profileUser?.data?.levelInfos;
        return lessons.Count > 0 && levelInfos != null && levelInfos.ContainsKey("24")
            && lessons.All(x => levelInfos["24"].lessonFinished.Contains(x));
    }

    /// <summary>How many parts of the current L1 lesson have a score.</summary>
    private int PartNumbersHasPointInL1New()
    {
        return DataManager.Instance.jalnenixDictionary.dicTotalPart.Count(x => x.Value > 0);
    }

    /// <summary>Whether the Tết lì xì event is switched on in the remote config.</summary>
    public bool IsShowLiXiTetEvent()
    {
        NodeConfig node = dataConfig?.data?.configs?.FirstOrDefault(x => x.key.Equals("BABICLASS_IS_ON_EVENT_TET2025"));
        return node != null && "ON".Equals(node.value?.ToUpper());
    }

    #endregion

    #region categories

    /// <summary>The lists of the categories screen (API_GET_CATEGORIES) into dataCategories.</summary>
    public IEnumerator ApiGetCategories(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_CATEGORIES, form))
        {
            www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_CATEGORIES);
                callback(false);
            }
            else
            {
                dataCategories = JsonConvert.DeserializeObject<DataCategories>(www.downloadHandler.text);
                callback(true);
            }
        }
    }

    #endregion

    #region school

    /// <summary>Fills school_PartInfo: the part's sticker background and each step's audio and round stickers.</summary>
    public async UniTask<bool> TaskGetSchoolPartStikerBg(int partId)
    {
        string text = await PostSchool(LocalPathUtils.API_SCHOOL_PART_INFO, "partId", partId);
        if (text == null)
            return false;
        school_PartInfo = JsonConvert.DeserializeObject<School_PartInfo>(text);
        return IsValidPartInfo(partId);
    }

    /// <summary>Fills dataTutorialSchool: the lesson's guide (video, PDF, target, vocabulary, finish sticker).</summary>
    public async UniTaskVoid TaskGetTutorialSchool(int lessonId, Action<bool> callback)
    {
        string text = await PostSchool(LocalPathUtils.API_SCHOOL_TUTORIAL, "lessonId", lessonId);
        if (text == null)
        {
            callback(false);
            return;
        }
        dataTutorialSchool = JsonConvert.DeserializeObject<DataTutorialSchool>(text);
        callback(IsValidLessonOverview(lessonId));
    }

    /// <summary>A school content request with the id in its header: the answer's text, or null when it failed.</summary>
    private async UniTask<string> PostSchool(string url, string idHeader, int id)
    {
        using (UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
        {
            www.SetRequestHeader(idHeader, id.ToString());
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            www.downloadHandler = new DownloadHandlerBuffer();
            www.timeout = 20;
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + url);
                return null;
            }
            return www.downloadHandler.text;
        }
    }

    /// <summary>Uploads a part's score and its steps' points.</summary>
    public async UniTaskVoid TaskUpPointWhenSkip(string idStudent, string token, string speakingType, string idUnit, string idLesson, string idPart, string score, string arrStepsJson, string accountId)
    {
        WWWForm form = new WWWForm();
        form.AddField("idStudent", idStudent);
        form.AddField("token", token);
        form.AddField("speakingType", speakingType);
        form.AddField("idUnit", idUnit);
        form.AddField("idLesson", idLesson);
        form.AddField("idPart", idPart);
        form.AddField("score", score);
        form.AddField("arrSteps", arrStepsJson);
        form.AddField("accountId", accountId);
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UP_POINT, form))
        {
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UP_POINT);
            }
        }
    }

    /// <summary>Sends the learner's energy vote (stars) for a lesson.</summary>
    public async UniTaskVoid TaskUpdateEnergyVote(string lessonId, string stars, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("lessonId", lessonId);
        form.AddField("stars", stars);
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_ENERGY_VOTE, form))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("product", "babischool");
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_ENERGY_VOTE);
                callback(false);
                return;
            }
            ResponseMessage response = JsonConvert.DeserializeObject<ResponseMessage>(www.downloadHandler.text);
            callback(response != null && response.resultCode == 1);
        }
    }

    #endregion
}
