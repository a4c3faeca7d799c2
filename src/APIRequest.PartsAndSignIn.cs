/*
 * Sends the app's HTTP requests for lesson part lists, game lists, the math report, usage
 * tracking, user creation and the different sign-in methods. Each call is a Unity coroutine or a
 * UniTask that builds a POST with device and user values in headers or form fields, then reports
 * the outcome through a callback or a returned bool. Part-list calls fill dataPart or
 * dataPartBackgroundLessonNext and merge per-part status entries into the lists in
 * LessonAndPartIdentity, where isDownloadNgamAlready reads which parts already have their
 * resources. Most sign-in calls, when resultCode is 1, clear PlayerPrefs and then store the new
 * user id, profile id and token, so anything else cached there is lost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System;
using Cysharp.Threading.Tasks;
using QuanoLio;

public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// Fetches the part list for a lesson and reports true when a list is available, from the
    /// server or from the offline cache. A false callback means the request failed and nothing was
    /// cached yet.
    /// </summary>
    public IEnumerator ApiGetListPartSchool(int idLesson, System.Action<bool> callback)
    {
        // A UnityWebRequest built from a URL and a verb gets no upload handler, so the POST body
        // is empty and every value travels in the headers below.
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_PART_SCHOOL, "POST"))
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
            // The URL-and-verb constructor also creates no download handler, so this buffer is
            // what makes downloadHandler.text readable after the request.
            www.downloadHandler = new DownloadHandlerBuffer();
            // Timeout in seconds. When it expires the request ends as a network error and takes
            // the offline branch.
            www.timeout = 20;
            yield return www.SendWebRequest();
            // isHttpError covers responses that did arrive but carry an error status, so a server
            // error also falls back to the cache.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART_SCHOOL);
                // The cache key does not include idLesson, so the fallback replays whichever part
                // list was saved last, whatever lesson it was fetched for.
                if (PlayerPrefs.HasKey(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE))
                {
                    dataPart = new DataPart();
                    string resultText = PlayerPrefs.GetString(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE);
                    dataPart = JsonConvert.DeserializeObject<DataPart>(resultText);
                    // The cached list is always merged here, unlike the success branch, which
                    // checks the data source setting first.
                    ProcessDataListPart();
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                dataPart = new DataPart();
                string resultText = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(resultText);
                // The raw response text is cached before the source check, so it is saved even
                // when the merge below is skipped.
                PlayerPrefs.SetString(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE, resultText);
                // With any other data source, dataPart is still replaced and the callback still
                // gets true, but LessonAndPartIdentity.partIdentity is left as it was.
                if (DataManager.Instance.quanoLioConfig.sourceDataFrom == IxtaNix.SOURCE_DATA_FROM.NONE)
                {
                    ProcessDataListPart();
                }
                callback(true);
            }
        }
    }
    /// <summary>
    /// Turns dataPart.parts into PartResourcesStatus entries, adds the ones whose id is not yet
    /// listed in LessonAndPartIdentity.partIdentity, and then marks every listed part whose
    /// resources are done. Existing entries are never replaced, so their flags and step lists carry
    /// over between calls.
    /// </summary>
    private void ProcessDataListPart()
    {
        // 0 is the fallback when dataPart has no parts or no index passes the check below.
        int finalPartId = 0;
        if (dataPart != null && dataPart.parts != null && dataPart.parts.Count > 0)
        {
            // Walks backwards and stops at the first index where isJalnenixCall is false. The test
            // is on the index, not on the part itself. For example, with 5 parts where
            // isJalnenixCall is true for 4 and false for 3, the part at index 3 becomes the final
            // one. If every index is excluded, finalPartId stays 0, and only a part whose id is 0
            // gets marked final.
            for (int i = dataPart.parts.Count - 1; i >= 0; i--)
            {
                if (!IxtaNix.DEFINE.isJalnenixCall(i))
                {
                    finalPartId = dataPart.parts[i].id;
                    break;
                }
            }
            // Each part gets a fresh entry with both done flags false and an empty step list. Only
            // new ids are kept.
            for (int i = 0; i < dataPart.parts.Count; i++)
            {
                PartResourcesStatus resourcesStatus = new PartResourcesStatus();
                resourcesStatus.partIdentity = dataPart.parts[i].id;
                resourcesStatus.statusDoneDataPart = false;
                resourcesStatus.statusDoneResources = false;
                resourcesStatus.listStepsId = new List<int>();
                resourcesStatus.currentPartCode = dataPart.parts[i].partCode;
                // isPartFinal is only ever set to true here. An entry already in the list keeps
                // whatever value it had before.
                if (resourcesStatus.partIdentity == finalPartId)
                {
                    resourcesStatus.isPartFinal = true;
                }
                // The check runs against the list as it grows, so a repeated id in the same
                // response is added once. For example, with [4, 6] already listed and a response
                // of [6, 7, 7], only one entry for 7 is appended.
                bool isAdd = true;
                for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                {
                    if (LessonAndPartIdentity.partIdentity[j].partIdentity == resourcesStatus.partIdentity)
                    {
                        isAdd = false;
                        break;
                    }
                }
                if (isAdd)
                {
                    LessonAndPartIdentity.partIdentity.Add(resourcesStatus);
                }
            }
        }
        // This pass runs even when dataPart is null or empty, so it also refreshes the flags of
        // entries added by earlier calls.
        for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
        {
            // isDownloadNgamAlready also searches this same list, so an entry already flagged done
            // stays done. New entries pick the flag up from partIdentityNgam.
            if (isDownloadNgamAlready(LessonAndPartIdentity.partIdentity[i].partIdentity))
            {
                LessonAndPartIdentity.partIdentity[i].statusDoneResources = true;
            }
        }
    }
    /// <summary>
    /// Same request, cache fallback and callback rules as ApiGetListPartSchool, except that a
    /// successful response is merged whatever the configured data source is.
    /// </summary>
    public IEnumerator ApiGetListPartSchoolFromAllLesson(int idLesson, System.Action<bool> callback)
    {
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_LIST_PART_SCHOOL, "POST"))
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
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART_SCHOOL);
                if (PlayerPrefs.HasKey(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE))
                {
                    dataPart = new DataPart();
                    string resultText = PlayerPrefs.GetString(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE);
                    dataPart = JsonConvert.DeserializeObject<DataPart>(resultText);
                    ProcessDataListPart();
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                dataPart = new DataPart();
                string resultText = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(resultText);
                PlayerPrefs.SetString(QuanoLio.DEFINESchool.JSON_LESSON_DEATAILS_OFFLINE, resultText);
                // Unconditional here, which is the only difference from ApiGetListPartSchool.
                ProcessDataListPart();
                callback(true);
            }
        }
    }
    /// <summary>
    /// The platform header takes the platform argument, which hides the field of the same name. The
    /// other headers are filled from the class's helpers and fields. The callback gets false on a
    /// request error, with no offline cache in this call.
    /// </summary>
    public IEnumerator ApiGetListPart_MATH(int idLesson, string gender, string subtitle, string platform, string deviceid, string userid, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        // UnityWebRequest.Post with an empty WWWForm still provides upload and download handlers,
        // so the explicit download handler below replaces the default one.
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART, form))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());
            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            // The flow header is sent only for profiles flagged is_new_version_over2024. Other
            // profiles send no flow value at all.
            if (profileUser.is_new_version_over2024)
            {
                www.SetRequestHeader("flow", GetCurrentFlow());
            }
            www.SetRequestHeader("lang", GetLanguageString());
            www.downloadHandler = new DownloadHandlerBuffer();
            // No timeout is set on this request, unlike the school part calls, so it waits for
            // Unity's default.
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART);
                callback(false);
            }
            else
            {
                dataPart = new DataPart();
                string resultText = www.downloadHandler.text;
                dataPart = JsonConvert.DeserializeObject<DataPart>(resultText);
                // These steps repeat ProcessDataListPart inline: pick the final part, merge new
                // ids, then flag finished resources. A change to one copy needs the same change in
                // the other.
                int finalPartId = 0;
                if (dataPart != null)
                {
                    if (dataPart.parts != null)
                    {
                        if (dataPart.parts.Count > 0)
                        {
                            for (int i = dataPart.parts.Count - 1; i >= 0; i--)
                            {
                                if (!IxtaNix.DEFINE.isJalnenixCall(i))
                                {
                                    finalPartId = dataPart.parts[i].id;
                                    break;
                                }
                            }
                            for (int i = 0; i < dataPart.parts.Count; i++)
                            {
                                PartResourcesStatus resourcesStatus = new PartResourcesStatus();
                                resourcesStatus.partIdentity = dataPart.parts[i].id;
                                resourcesStatus.statusDoneDataPart = false;
                                resourcesStatus.statusDoneResources = false;
                                resourcesStatus.listStepsId = new List<int>();
                                resourcesStatus.currentPartCode = dataPart.parts[i].partCode;
                                if (resourcesStatus.partIdentity == finalPartId)
                                {
                                    resourcesStatus.isPartFinal = true;
                                }
                                bool isAdd = true;
                                for (int j = 0; j < LessonAndPartIdentity.partIdentity.Count; j++)
                                {
                                    if (LessonAndPartIdentity.partIdentity[j].partIdentity == resourcesStatus.partIdentity)
                                    {
                                        isAdd = false;
                                        break;
                                    }
                                }
                                if (isAdd)
                                {
                                    LessonAndPartIdentity.partIdentity.Add(resourcesStatus);
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
                {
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
    /// Returns true when any entry with this id has statusDoneResources set, looking first in
    /// partIdentityNgam and then in partIdentity. A matching id whose flag is false does not end
    /// the search, so a later done entry with that id still counts.
    /// </summary>
    private bool isDownloadNgamAlready(int partIdentity)
    {
        for (int i = 0; i < LessonAndPartIdentity.partIdentityNgam.Count; i++)
        {
            if (LessonAndPartIdentity.partIdentityNgam[i].statusDoneResources && LessonAndPartIdentity.partIdentityNgam[i].partIdentity == partIdentity)
            {
                return true;
            }
        }
        for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
        {
            if (LessonAndPartIdentity.partIdentity[i].statusDoneResources && LessonAndPartIdentity.partIdentity[i].partIdentity == partIdentity)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fetches the part list of another lesson into dataPartBackgroundLessonNext, so dataPart and
    /// the current lesson's entries are not touched. The callback echoes idLesson so the caller can
    /// tell which lesson the result belongs to.
    /// </summary>
    public IEnumerator ApiGetListPartNgam(int idLesson, System.Action<int, bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_PART, form))
        {
            www.SetRequestHeader("id", idLesson.ToString());
            www.SetRequestHeader("gender", GetGenderString());
            www.SetRequestHeader("subtitle", GetSubTitleValue());

            www.SetRequestHeader("platform", platform);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);

            if (profileUser.is_new_version_over2024)
            {
                www.SetRequestHeader("flow", GetCurrentFlow());
            }
            www.SetRequestHeader("lang", GetLanguageString());

            // No download handler is assigned here. The default buffer that UnityWebRequest.Post
            // creates is what supplies downloadHandler.text.
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LIST_PART);
                callback(idLesson, false);
            }
            else
            {
                dataPartBackgroundLessonNext = new DataPart();
                string resultText = www.downloadHandler.text;
                dataPartBackgroundLessonNext = JsonConvert.DeserializeObject<DataPart>(resultText);
                // These entries get no part code and no final flag, unlike the ones built for the
                // current lesson.
                List<PartResourcesStatus> resourcesStatuses = new List<PartResourcesStatus>();

                for (int i = 0; i < dataPartBackgroundLessonNext.parts.Count; i++)
                {
                    PartResourcesStatus resourcesStatus = new PartResourcesStatus();
                    resourcesStatus.partIdentity = dataPartBackgroundLessonNext.parts[i].id;
                    resourcesStatus.statusDoneDataPart = false;
                    resourcesStatus.statusDoneResources = false;
                    resourcesStatus.listStepsId = new List<int>();
                    resourcesStatuses.Add(resourcesStatus);
                }
                // The whole list is replaced rather than merged, so done flags from an earlier
                // call to this method are dropped and every entry starts as not done.
                LessonAndPartIdentity.partIdentityNgam = resourcesStatuses;

                callback(idLesson, true);
            }
        }
    }
    /// <summary>
    /// Posts a tracking event whose fields all go in headers: first the caller's key-value pairs,
    /// then the fixed device and profile values. The callback reports only whether the request
    /// succeeded.
    /// </summary>
    public IEnumerator ApiSaveTrackingJalnenix(Dictionary<string, string> data, System.Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_TRACKING, form))
        {
            // Each dictionary entry becomes one header, with the key as the header name.
            foreach (var k in data)
            {
                www.SetRequestHeader(k.Key, k.Value);
            }
            // When no profile id has been stored, the header carries "-1".
            string profileid = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("profileid", profileid);
            www.SetRequestHeader("os", osSystem);
            www.SetRequestHeader("deviceModel", deviceModel);
            // This call sends Application.platform's enum name, for example "Android", instead of
            // the platform field that the other requests use.
            www.SetRequestHeader("platform", Application.platform.ToString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("devicetype", deviceOS);

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_TRACKING);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }
    }
    /// <summary>
    /// Loads the game list for a part, stores it in DataManager's lessonData and in dataListGame,
    /// and returns whether that worked. Every failure, including an exception while sending or
    /// parsing, is logged and returns false.
    /// </summary>
    public async UniTask<bool> TaskGetListGame(int idPart)
    {
        bool isSuccess = false;
        try
        {
            GamePartRequest gamePartRequest = new GamePartRequest();
            gamePartRequest.partId = idPart;
            // The body is the JSON form of a GamePartRequest that holds only partId. The same id
            // is also sent in the id header.
            string json = JsonConvert.SerializeObject(gamePartRequest);
            WWWForm form = new WWWForm();
            byte[] byteJson = System.Text.Encoding.UTF8.GetBytes(json);
            using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_GAME, form))
            {
                www.SetRequestHeader("id", idPart.ToString());
                www.SetRequestHeader("deviceid", deviceID);
                www.SetRequestHeader("userid", GetUserIdString());
                www.SetRequestHeader("version", Application.version);
                www.SetRequestHeader("lang", GetLanguageString());
                // Replacing the form's upload handler makes the raw JSON bytes the request body in
                // place of the empty form data.
                www.uploadHandler = new UploadHandlerRaw(byteJson);
                Debug.Log(byteJson);
                www.timeout = 20;
                // Under UniTask, awaiting a request that fails throws, so a failed request usually
                // goes to the catch block below and not to the error check.
                await www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    isSuccess = false;
                }
                else
                {
                    string resultText = www.downloadHandler.text;
                    LessonData data = JsonConvert.DeserializeObject<LessonData>(resultText);
                    // The same data is handed to lessonData.Update and kept in dataListGame, so
                    // both are current after a successful call.
                    DataManager.Instance.lessonData.Update(data.data);
                    dataListGame = data.data;
                    isSuccess = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            isSuccess = false;
        }
        Debug.Log("TaskGetListGame " + isSuccess.ToString());
        return isSuccess;

    }
    /// <summary>
    /// Despite the log text, this fetches the math report. The callback and the returned bool
    /// get false on a request error and true on success, once reportMath holds the report.
    /// </summary>
    public async UniTask<bool> TaskGetMathReport(string lessonId, string profileId, System.Action<bool> callback)
    {
        bool isSuccess = false;
        try
        {
            GamePartRequest gamePartRequest = new GamePartRequest();
            // A lessonId that is not a whole number makes int.Parse throw. The outer catch then
            // returns false without ever calling the callback.
            gamePartRequest.partId = int.Parse(lessonId);
            string json = JsonConvert.SerializeObject(gamePartRequest);
            WWWForm form = new WWWForm();
            byte[] byteJson = System.Text.Encoding.UTF8.GetBytes(json);
            using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_JALNENIX_REPORT_MATH, form))
            {
                www.SetRequestHeader("id", lessonId);
                www.SetRequestHeader("deviceid", deviceID);
                // The userid header carries the profileId argument, not the stored user id.
                www.SetRequestHeader("userid", profileId);
                www.SetRequestHeader("version", Application.version);
                www.SetRequestHeader("lang", GetLanguageString());
                www.uploadHandler = new UploadHandlerRaw(byteJson);
                Debug.Log(byteJson);
                www.timeout = 20;
                // Swallowing the UniTask exception lets a failed request reach the error check
                // below, so the callback still gets false.
                try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    callback(false);
                }
                else
                {
                    string resultText = www.downloadHandler.text;
                    // The report is built from the raw response text, and the method reports
                    // success once Init returns.
                    DataManager.Instance.reportMath.Init(resultText);
                    isSuccess = true;
                    callback(true);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            isSuccess = false;
        }
        Debug.Log("TaskGetListGame " + isSuccess.ToString());
        return isSuccess;

    }
    /// <summary>
    /// Same request shape as TaskGetListGame, sent to the Ngam list endpoint. A success updates
    /// lessonDataNgam only and leaves dataListGame unchanged.
    /// </summary>
    public async UniTask<bool> TaskGetListGameNgam(int idPart)
    {
        bool isSuccess = false;
        try
        {
            GamePartRequest gamePartRequest = new GamePartRequest();
            gamePartRequest.partId = idPart;
            string json = JsonConvert.SerializeObject(gamePartRequest);
            WWWForm form = new WWWForm();
            byte[] byteJson = System.Text.Encoding.UTF8.GetBytes(json);
            using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LIST_NGAM, form))
            {
                www.SetRequestHeader("id", idPart.ToString());
                www.SetRequestHeader("deviceid", deviceID);
                www.SetRequestHeader("userid", GetUserIdString());
                www.SetRequestHeader("version", Application.version);
                www.SetRequestHeader("lang", GetLanguageString());
                www.uploadHandler = new UploadHandlerRaw(byteJson);
                Debug.Log(byteJson);
                www.timeout = 20;
                await www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    isSuccess = false;
                }
                else
                {
                    string resultText = www.downloadHandler.text;
                    LessonData data = JsonConvert.DeserializeObject<LessonData>(resultText);
                    DataManager.Instance.lessonDataNgam.Update(data.data);
                    isSuccess = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
            isSuccess = false;
        }
        Debug.Log("TaskGetListGame " + isSuccess.ToString());
        return isSuccess;

    }
    /// <summary>
    /// Creates a user for this device with a fixed birthday and level. On resultCode 1, all
    /// PlayerPrefs are wiped, including the cached part list and any stored token. The ids are then
    /// re-stored. The token is kept only in jalnenixKeyProfile, not in PlayerPrefs.
    /// </summary>
    public IEnumerator ApiCreateNewUser(System.Action<bool> callback)
    {
        // The form is empty, so every value below travels as a header.
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CREATE_NEW_USER, form))
        {
            www.SetRequestHeader("birthday", "2015-05-05");
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("level", "1");
            www.SetRequestHeader("modelName", deviceModel);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("product", "babischool");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_CREATE_NEW_USER);
                callback(false);
            }
            else
            {
                string resultText = www.downloadHandler.text;
                // The text is parsed twice: first as BaseResponse to read resultCode, then as
                // UserInfo for the account data.
                BaseResponse response = JsonConvert.DeserializeObject<BaseResponse>(resultText);
                if (response.resultCode == 1)
                {
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    // The profile id stored is the first entry of users, and the token is the
                    // first entry of access_token.
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    DataManager.Instance.jalnenixKeyProfile.userId = userInfo.info.id.ToString();
                    DataManager.Instance.jalnenixKeyProfile.profileid = userInfo.users[0].id.ToString();
                    DataManager.Instance.jalnenixKeyProfile.token = userInfo.access_token[0].token;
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
    /// Attaches a phone number to the signed-in user. On success the callback gets true, the server
    /// message and 0. On failure it gets false, the message and an error code read from phoneVip.
    /// </summary>
    public IEnumerator ApiUpdateUserPhone(string phoneNumbers, int isVerified, System.Action<bool, string, int> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_PHONE, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("userid", GetUserIdString());
            // The token comes from GetTokenStringTemp, not from a stored value read in this
            // method.
            www.SetRequestHeader("token", GetTokenStringTemp());
            www.SetRequestHeader("devicetype", deviceOS);
            www.SetRequestHeader("version", Application.version);
            www.SetRequestHeader("verified", isVerified.ToString());
            www.SetRequestHeader("product", "babischool");
            www.SetRequestHeader("lang", GetLanguageString());

            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_USER_PHONE);
                callback(false, "", 0);
            }
            else
            {
                ResponseMessage response = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (response.resultCode == 1)
                {
                    // The wipe clears the cached part list and every other key. Only the ids and
                    // the token written next are restored, and ixtaNixConfig is reloaded from the
                    // new user.
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                    callback(true, response.message, 0);
                }
                else
                {
                    // The error code is phoneVip parsed as a number. "3" gives 3, while "abc" or
                    // an empty value leaves 0.
                    int errorCode = 0;
                    if (!string.IsNullOrEmpty(response.phoneVip))
                    {
                        int.TryParse(response.phoneVip, out errorCode);
                    }
                    callback(false, response.message, errorCode);
                }
            }
        }
    }
    /// <summary>
    /// Maps the runtime to a short name: Android gives "android", iPhone gives "ios", and every
    /// other platform, including the editor, gives "pc".
    /// </summary>
    private string GetPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            default:
                return "pc";
        }
    }
    /// <summary>
    /// Signs in with a user name and password. The callback's first value is 0 for failure, 1 for a
    /// full sign-in and 2 for an offline-channel token. The last value is the server's errorCode on
    /// a rejected sign-in and -1 otherwise.
    /// </summary>
    public IEnumerator ApiLoginByUserNameAndPassword(string userName, string password, System.Action<int, string, string, int> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD, form))
        {
            www.SetRequestHeader("username", userName);
            www.SetRequestHeader("password", password);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("lang", GetLanguageString());
            // These headers describe the payload, but the body is the empty form. The credentials
            // themselves are sent as headers.
            www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            www.SetRequestHeader("Accept", "text/csv");
            www.SetRequestHeader("product", "babischool");
            // A 10-second limit, shorter than the 20 used by the part list calls.
            www.timeout = 10;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_USERNAME_PASSWORD);
                // On a request error the message is Unity's error text and the user name comes
                // back empty.
                callback(0, www.error, "", -1);
            }
            else
            {
                ResponseLoginByUserNamePassword response = new ResponseLoginByUserNamePassword();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseLoginByUserNamePassword>(resultText);
                if (response.resultCode == 1)
                {
                    // An empty isOfflineChannel means a normal account, which replaces everything
                    // stored locally.
                    if (String.IsNullOrEmpty(response.isOfflineChannel))
                    {
                        PlayerPrefs.DeleteAll();
                        userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                        // vipDay is written to jalnenixKeyProfile, which is not in PlayerPrefs, so
                        // the wipe just above does not clear it.
                        DataManager.Instance.jalnenixKeyProfile.vipDay = userInfo.info.days_vip;
                        PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                        PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                        DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                        callback(1, response.message, userName, -1);
                    }
                    else if (int.Parse(response.isOfflineChannel) == 1)
                    {
                        // Offline-channel sign-in stores only the token. PlayerPrefs is not wiped
                        // and the stored ids stay as they were.
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, response.token);
                        callback(2, response.message, userName, -1);
                    }
                }
                else
                {
                    // resultCode was not 1, so the server's message and errorCode are passed on.
                    callback(0, response.message, userName, response.errorCode);
                }
            }
        }
    }
    /// <summary>
    /// Same flow and result codes as the user-name sign-in, sent to the email endpoint, but with no
    /// vipDay, no timeout and no error code in the callback.
    /// </summary>
    public IEnumerator ApiLoginByEmailAndPassword(string userName, string password, System.Action<int, string, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_EMAIL_PASSWORD, form))
        {
            www.SetRequestHeader("email", userName);
            www.SetRequestHeader("password", password);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            www.SetRequestHeader("Accept", "text/csv");
            www.SetRequestHeader("product", "babischool");
            // No timeout is set, so this request waits for Unity's default.
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_EMAIL_PASSWORD);
                callback(0, www.error, "");
            }
            else
            {
                ResponseLoginByUserNamePassword response = new ResponseLoginByUserNamePassword();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseLoginByUserNamePassword>(resultText);
                if (response.resultCode == 1)
                {
                    if (String.IsNullOrEmpty(response.isOfflineChannel))
                    {
                        PlayerPrefs.DeleteAll();
                        userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                        PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                        PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                        DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                        callback(1, response.message, userName);
                    }
                    else if (int.Parse(response.isOfflineChannel) == 1)
                    {
                        PlayerPrefs.SetString(DataInfo.KEY_TOKEN, response.token);
                        callback(2, response.message, userName);
                    }
                }
                else
                {
                    callback(0, response.message, userName);
                }
            }
        }
    }
    /// <summary>
    /// The device arguments hide the fields of the same names, so the form sends the caller's
    /// values. The callback gets true and the server message once the account is stored.
    /// </summary>
    public IEnumerator ApiLoginOfflineUser(string userName, string password, string phoneNumbers, string token, int userID, string deviceID, string deviceName, string deviceModel, string ramdevice, string screenSize, string openGL_ES_Versions, string osSystem, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", userName);
        form.AddField("password", password);
        form.AddField("phone", phoneNumbers);
        form.AddField("userid", userID.ToString());
        form.AddField("token", token);
        form.AddField("deviceid", deviceID);
        form.AddField("deviceName", deviceName);
        form.AddField("deviceModel", deviceModel);
        form.AddField("ramdevice", ramdevice);
        form.AddField("screenSize", screenSize);
        form.AddField("openGL_ES_Versions", openGL_ES_Versions);
        form.AddField("osSystem", osSystem);
        form.AddField("lang", GetLanguageString());
        form.AddField("product", "babischool");
        // Here the values go in a form-encoded body, not in headers as the other sign-in calls do.
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_OFFLINE_USER, form))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_OFFLINE_USER);
                callback(false, www.error);
            }
            else
            {
                ResponseLoginByUserNamePassword response = new ResponseLoginByUserNamePassword();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseLoginByUserNamePassword>(resultText);
                if (response.resultCode == 1)
                {
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                    callback(true, response.message);
                }
                else
                {
                    callback(false, response.message);
                }
            }
        }
    }
    /// <summary>
    /// Sends the sign-in to the phone endpoint when types is the phone type, and to the Google
    /// endpoint otherwise. Only the matching field, user name or phone, is added. The callback's
    /// first argument is 1 on success and 0 otherwise.
    /// </summary>
    public IEnumerator SollabexTH_LoginService(string userName, string phoneNumbers, string token, int types, string fullName, string grade, System.Action<int, string> callback)
    {
        // verified and flow always carry these fixed values in this call.
        string keyEmail = "false";
        string flowValue = "00";
        WWWForm form = new WWWForm();
        form.AddField("osSystem", osSystem);
        form.AddField("full_name", fullName);
        form.AddField("grade", grade);
        // A user-name or phone type adds its matching field. Any other type sends neither field,
        // only the token.
        if (types == (int)QuanoLio.UserType.MEMBER_TYPE_USER_NAME)
        {
            form.AddField("username", userName);
        }
        if (types == (int)QuanoLio.UserType.MEMBER_TYPE_PHONE)
        {
            form.AddField("phone", phoneNumbers);
        }
        form.AddField("token", token);
        form.AddField("verified", keyEmail);
        form.AddField("flow", flowValue);
        form.AddField("deviceid", deviceID);
        // The raw types value is also sent as flag, so the server sees which kind of sign-in this
        // is.
        form.AddField("flag", types);
        form.AddField("product", "babischool");
        form.AddField("lang", GetLanguageString());
        // Every type except the phone type goes to the Google endpoint.
        string uriLogin = LocalPathUtils.API_LOGIN_BY_GOOGLE;
        if (types == (int)QuanoLio.UserType.MEMBER_TYPE_PHONE)
        {
            uriLogin = LocalPathUtils.API_LOGIN_BY_PHONE_NUMBERS;
        }

        using (UnityWebRequest www = UnityWebRequest.Post(uriLogin, form))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_GOOGLE);
                // The message is a key built from the HTTP status, for example "Message.404" for a
                // not-found reply.
                callback(0, "Message." + www.responseCode.ToString());
            }
            else
            {
                ResponseLoginByGoogle response = new ResponseLoginByGoogle();
                string resultText = www.downloadHandler.text;
                Debug.LogWarning("Response received ==> START");
                Debug.LogWarning(www.responseCode.ToString() + " " + uriLogin + " ==========> END");
                response = JsonConvert.DeserializeObject<ResponseLoginByGoogle>(resultText);

                if (response.resultCode == 1)
                {
                    // After the wipe, the profile id is written both to PlayerPrefs and to
                    // jalnenixKeyProfile, along with the user id and token.
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    DataManager.Instance.jalnenixKeyProfile.profileid = userInfo.users[0].id.ToString();
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                    callback(1, response.message);
                }
                else
                {
                    callback(0, response.message);
                }
            }
        }
    }
    /// <summary>
    /// Signs in with a phone number. On resultCode 1 it replaces local storage with the returned
    /// account and calls back true with the server message. Otherwise it calls back false.
    /// </summary>
    public IEnumerator ApiLoginByPhoneNumbers(string phoneNumbers, System.Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_PHONE_NUMBERS, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("lang", GetLanguageString());
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("product", "babischool");
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_PHONE_NUMBERS);
                callback(false, "");
            }
            else
            {
                ResponseMessage response = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (response.resultCode == 1)
                {
                    PlayerPrefs.DeleteAll();
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                    callback(true, response.message);
                }
                else
                {
                    callback(false, response.message);
                }
            }
        }
    }
    /// <summary>
    /// Signs in with an activation code. The callback's first value is 0 for failure, 1 for success
    /// and 2 when the server answers with a phone number, which goes in the third value.
    /// </summary>
    public IEnumerator ApiLoginByActiveCode(string code, int userID, System.Action<int, string, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LOGIN_BY_ACTIVE_CODE, form))
        {
            www.SetRequestHeader("code", code);
            // Ids of zero or below send an empty userid header. For example, 0 and -1 both become
            // "".
            string userIdString = userID > 0 ? userID.ToString() : "";
            www.SetRequestHeader("userid", userIdString);
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("deviceName", deviceName);
            www.SetRequestHeader("deviceModel", deviceModel);
            www.SetRequestHeader("ramdevice", ramdevice);
            www.SetRequestHeader("screenSize", screenSize);
            www.SetRequestHeader("openGL_ES_Versions", openGL_ES_Versions);
            www.SetRequestHeader("osSystem", osSystem);
            www.SetRequestHeader("product", "babischool");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LOGIN_BY_ACTIVE_CODE);
                callback(0, www.error, "");
            }
            else
            {
                ResponseMessage response = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                response = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                // resultCode picks the outcome: 0 fails, 1 signs in and 2 passes on the phone. Any
                // other code takes the empty default branch and the callback is not invoked.
                switch (response.resultCode)
                {
                    case 0:
                        {
                            callback(0, response.message, "");
                            break;
                        }
                    case 1:
                        {
                            // The L1 type is read before the wipe and written back afterwards, so
                            // it survives the sign-in when it was set and not empty.
                            string l1Type = string.Empty;
                            if (PlayerPrefs.HasKey(DataInfo.KEY_L1_TYPE))
                            {
                                l1Type = PlayerPrefs.GetString(DataInfo.KEY_L1_TYPE);
                            }

                            PlayerPrefs.DeleteAll();
                            userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                            PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                            PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                            PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                            // This sign-in also stores the attached phone, the active code and the
                            // voucher id from the account info.
                            PlayerPrefs.SetString(DataInfo.KEY_ATTACH_PHONE, userInfo.info.attach_phone);
                            PlayerPrefs.SetString(DataInfo.KEY_ACTIVE_CODE, userInfo.info.active_code);
                            PlayerPrefs.SetString(DataInfo.KEY_VOUCHER_ID, userInfo.info.voucher_id);
                            DataManager.Instance.ixtaNixConfig.ReadData(userInfo);

                            if (!string.IsNullOrEmpty(l1Type))
                            {
                                PlayerPrefs.SetString(DataInfo.KEY_L1_TYPE, l1Type);
                            }
                            callback(1, response.message, "");

                            break;
                        }
                    case 2:
                        {
                            // Nothing is stored in this case. Only the message and the phone
                            // number from the response are passed on.
                            callback(2, response.message, response.phone);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
    }
}
