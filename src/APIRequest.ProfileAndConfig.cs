/*
 * Sends this client's HTTP calls to the backend for the profile, user info, activity logs, token
 * checks, remote config, notifications, popups, one-time codes, devices, stickers and per-profile
 * settings. The IEnumerator methods are Unity coroutines that report through callbacks, while the
 * UniTask methods return a bool that the caller awaits. Responses are parsed with Newtonsoft.Json
 * into fields the rest of the class shares (profileUser, userInfo, lessonReport, teacherComment,
 * dataConfig, dataListDevice, dataListStickerTopic, dataGetUserSeting), into DataManager.Instance,
 * or cached as raw JSON in PlayerPrefs for later offline reads. Most requests carry the language
 * from GetLanguageString, and identity comes either from the Get...String helpers or from
 * DataManager's profile values.
 */
using QuanoLio;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using static DataNotification;

public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// Gets the profile online, or from the PlayerPrefs copy when the request fails, so the profile
    /// still loads offline after one earlier success. Both paths parse the same JSON shape, turn
    /// the unlocked sticker ids into ints, call LoadLevelId and push the stickers to
    /// LocalStickerProfile before calling back with true. The callback gets false only when the
    /// request fails and no cached profile exists.
    /// </summary>
    public IEnumerator ApiProfileUser(Action<bool> callback)
    {
        // The using block disposes the request once the response has been handled on either
        // branch.
        using (UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_PROFILE_USER, UnityWebRequest.kHttpVerbPOST))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("lang", GetLanguageString());
            // CreateNewGUID runs on every call, so two calls to this method never send the same
            // request id.
            www.SetRequestHeader("requestid", CreateNewGUID());//Create 1 request for each time gọi Api!
            www.downloadHandler = new DownloadHandlerBuffer();
            // A request that takes longer than five seconds counts as a network error, which sends
            // control to the offline cache branch.
            www.timeout = 5;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_PROFILE_USER);
                //Get profile local
                if (PlayerPrefs.HasKey(DEFINESchool.JSON_PROFILE_OFFLINE))
                {
                    // This instance is overwritten by the deserialized result two steps later, and
                    // that result can be null, which is why profileUser is checked before the
                    // sticker loop.
                    profileUser = new ProfileUser();
                    string resultText = PlayerPrefs.GetString(DEFINESchool.JSON_PROFILE_OFFLINE);
                    // With these settings, null JSON values keep the property defaults and JSON
                    // members that have no matching property are skipped, so an older cached body
                    // still parses.
                    var jsonSetting = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };
                    profileUser = JsonConvert.DeserializeObject<ProfileUser>(resultText, jsonSetting);
                    //LOAD STICKER
                    var stickersUnlock = new List<int>();
                    // If the profile, its data or its sticker list is missing, the list stays
                    // empty, and that empty list is still passed on below.
                    if (profileUser != null && profileUser.data != null && profileUser.data.unlockedStickers != null)
                    {
                        foreach (var itemId in profileUser.data.unlockedStickers)
                        {
                            // Each sticker id arrives as a string, so "12" becomes 12. A
                            // non-numeric or out-of-range entry makes int.Parse throw, and the
                            // coroutine then ends before the callback runs.
                            int id = int.Parse(itemId);
                            stickersUnlock.Add(id);
                        }
                    }
                    // LoadLevelId must run after profileUser is assigned, because it reads the
                    // school start level from it when no level id is stored yet.
                    LoadLevelId();
                    LocalStickerProfile.Instance.OverideProfileFromServer(stickersUnlock);
                    callback(true);
                }
                else
                {
                    // This is the only path on which ApiProfileUser reports failure.
                    callback(false);
                }
            }
            else
            {
                profileUser = new ProfileUser();
                // The raw body is cached before it is parsed, so each successful response replaces
                // the offline copy that the failure branch reads.
                string resultText = www.downloadHandler.text;
                //Write Into Cache
                PlayerPrefs.SetString(DEFINESchool.JSON_PROFILE_OFFLINE, resultText);
                var jsonSetting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                profileUser = JsonConvert.DeserializeObject<ProfileUser>(resultText, jsonSetting);
                //LOAD STICKER
                var stickersUnlock = new List<int>();
                if (profileUser != null && profileUser.data != null && profileUser.data.unlockedStickers != null)
                {
                    foreach (var itemId in profileUser.data.unlockedStickers)
                    {
                        int id = int.Parse(itemId);
                        stickersUnlock.Add(id);
                    }
                }
                //LOAD LEVEL ID
                LoadLevelId();
                LocalStickerProfile.Instance.OverideProfileFromServer(stickersUnlock);
                callback(true);
            }
        }
    }

    /// <summary>The level id kept on this device, else the profile's school start level, into DataManager.</summary>
    private void LoadLevelId()
    {
        // A level id already stored on this device takes priority over the profile. The school
        // start level is used only when none is stored, and it is then saved, so later changes to
        // the profile's start level are not applied. For example, with no stored key and
        // school_start_level 3, idLevel becomes 3, level becomes getLevelByLevelId(3), and
        // "LevelId" is saved as 3.
        if (profileUser != null && profileUser.data != null)
        {
            if (PlayerPrefs.HasKey("LevelId"))
            {
                // The default value here is never used, because HasKey has just confirmed the key
                // exists.
                DataManager.Instance.jalnenixKeyInt.idLevel = PlayerPrefs.GetInt("LevelId", DEFINESchool.ID_LEVEL_DEFAULT);
                DataManager.Instance.jalnenixKeyInt.level = DEFINESchool.getLevelByLevelId(DataManager.Instance.jalnenixKeyInt.idLevel);
            }
            else
            {
                DataManager.Instance.jalnenixKeyInt.idLevel = profileUser.data.schoolInfo.school_start_level;
                DataManager.Instance.jalnenixKeyInt.level = DEFINESchool.getLevelByLevelId(profileUser.data.schoolInfo.school_start_level);
                PlayerPrefs.SetInt("LevelId", DataManager.Instance.jalnenixKeyInt.idLevel);
            }
        }
        else
        {
            // Without a parsed profile, the stored level id is used, or ID_LEVEL_DEFAULT when none
            // was stored. Nothing is written back in this case.
            DataManager.Instance.jalnenixKeyInt.idLevel = PlayerPrefs.GetInt("LevelId", DEFINESchool.ID_LEVEL_DEFAULT);
            DataManager.Instance.jalnenixKeyInt.level = DEFINESchool.getLevelByLevelId(DataManager.Instance.jalnenixKeyInt.idLevel);
        }
    }

    /// <summary>
    /// Posts an empty form with the given user id as a header and no language header. On success it
    /// replaces only userInfo.info, so userInfo must already hold an instance. It then copies the
    /// four VIP day counts into DataManager's profile values and calls back with true.
    /// </summary>
    public IEnumerator ApiUserInfo(string userid, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_USER_INFO, form))
        {
            www.SetRequestHeader("userid", userid);
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_USER_INFO);
                callback(false);
            }
            else
            {
                // The body is parsed straight into MainInfo without checking any result code, so
                // any successful HTTP response counts as success.
                MainInfo mainInfo = JsonConvert.DeserializeObject<MainInfo>(www.downloadHandler.text);
                userInfo.info = mainInfo;
                DataManager.Instance.jalnenixKeyProfile.vipDay = mainInfo.days_vip;
                DataManager.Instance.jalnenixKeyProfile.vipDayClass = mainInfo.days_vip_class;
                DataManager.Instance.jalnenixKeyProfile.vipDayMath = mainInfo.days_vip_math;
                DataManager.Instance.jalnenixKeyProfile.vipDayStory = mainInfo.days_vip_story;
                // ReadData gets the whole userInfo after its info member has been replaced, so it
                // sees the fresh values.
                DataManager.Instance.ixtaNixConfig.ReadData(userInfo);
                callback(true);
            }
        }
    }

    /// <summary>
    /// The activity log overloads all post an empty form to the same report endpoint and carry
    /// their values only as headers. They take no callback, and a failure is only written to the
    /// console, so callers cannot tell whether a log entry arrived.
    /// </summary>
    public IEnumerator ApiSaveLogReport(string userid, string deviceid, string lessonid)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("lessonid", lessonid);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_LOG_REPORT);
            }
        }
    }

    /// <summary>
    /// Adds part, step and action headers to the base log, with the action code chosen by the
    /// caller.
    /// </summary>
    public IEnumerator ApiSaveLogReport(string userid, string deviceid, string lessonid, string partid, string stepid, string action)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("lessonid", lessonid);
            www.SetRequestHeader("partid", partid);
            www.SetRequestHeader("stepid", stepid);
            www.SetRequestHeader("action", action);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_LOG_REPORT);
            }
        }
    }

    /// <summary>
    /// Same as the six-argument overload, plus a timer header; note that the timer comes before the
    /// action in the parameter list.
    /// </summary>
    public IEnumerator ApiSaveLogReport(string userid, string deviceid, string lessonid, string partid, string stepid, string timer, string action)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("lessonid", lessonid);
            www.SetRequestHeader("partid", partid);
            www.SetRequestHeader("stepid", stepid);
            www.SetRequestHeader("action", action);
            www.SetRequestHeader("timer", timer);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_LOG_REPORT);
            }
        }
    }


    /// <summary>
    /// Sends a download failure to the log endpoint with a fixed action code, the file path and the
    /// error message as headers. Headers that contain characters not allowed in HTTP headers may be
    /// rejected by SetRequestHeader.
    /// </summary>
    public IEnumerator ApiSaveLogDownloadError(string userid, string deviceid, string filePath, string ErrorMsg)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", userid);
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("file_path", filePath);
            www.SetRequestHeader("error_msg", ErrorMsg);
            www.SetRequestHeader("action", "16");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_LOG_REPORT);
            }
        }
    }

    /// <summary>
    /// Takes the user id from GetUserIdString and the device from the deviceID field, sends a fixed
    /// action code, and unlike the other log calls sends no language header.
    /// </summary>
    public IEnumerator ApiSaveLogMicroPhonePermission()
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_LOG_REPORT, form))
        {
            www.SetRequestHeader("userid", GetUserIdString());
            www.SetRequestHeader("deviceid", deviceID);
            www.SetRequestHeader("action", "17");
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_SAVE_LOG_REPORT);
            }
        }
    }

    /// <summary>
    /// Sends the user id and token in the form body and resolves to whether the server answered
    /// with resultCode 1. A failed request resolves true, so an unreachable server or a timeout
    /// does not count as an invalid token. The completion source is set exactly once before it is
    /// awaited, so the final await returns at once.
    /// </summary>
    public async UniTask<bool> TaskValidateToken(int userID, string token)
    {
        var continuation = new UniTaskCompletionSource<bool>();
        UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_VALIDATE_TOKEN, UnityWebRequest.kHttpVerbPOST);
        www.SetRequestHeader("lang", GetLanguageString());
        www.downloadHandler = new DownloadHandlerBuffer();
        WWWForm webForm = new WWWForm();
        webForm.AddField("userid", userID);
        webForm.AddField("token", token);
        // form.data gives the encoded bytes of the two fields. These bytes are sent raw, because
        // this request is built by hand and not through UnityWebRequest.Post.
        byte[] formData = webForm.data;
        www.uploadHandler = new UploadHandlerRaw(formData);
        www.timeout = 5;
        // UniTask's awaiter throws UnityWebRequestException when a request fails. Catching it lets
        // the error flags below decide the result instead of letting the exception escape.
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error + LocalPathUtils.API_VALIDATE_TOKEN);
            continuation.TrySetResult(true);
        }
        else
        {
            ResponseMessage result = new ResponseMessage();
            string resultText = www.downloadHandler.text;
            result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
            continuation.TrySetResult(result.resultCode == 1);
        }
        // With no using block, the request is disposed by hand, and only after its downloadHandler
        // text has been read.
        www.Dispose();
        return await continuation.Task;
    }
    public IEnumerator ApiUpdateProfileInfo(string fullName, string birthday, int gender, byte[] bytes, int profileID, string token, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("fullname", fullName);
        form.AddField("birthday", birthday);
        form.AddField("gender", gender.ToString());
        form.AddField("profileid", profileID);
        form.AddField("token", token);
        if (bytes.Length != 0)
        {
            form.AddBinaryData("image", bytes);
        }
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_PROFILE_INFO, form))
        {
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_PROFILE_INFO);
                callback(false, www.error);
            }
            else
            {
                ResponseMessage result = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                // The body is first read only as a ResponseMessage to check the code. Only on code
                // 1 is it parsed again in full as UserInfo.
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    // userInfo is replaced as a whole, and the first user entry and first access
                    // token are saved as the device's profile id and token. Both arrays must have
                    // at least one item for this to succeed.
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, result.message);
                }
                else
                {
                    callback(false, result.message);
                }
            }
        }
    }

    /// <summary>
    /// typeInput picks the one field that is sent next to the user id and token: 0 full name, 1
    /// phone, 2 user name, 3 email, 4 address, 5 password. For example, typeInput 3 with email set
    /// sends userid, token and email. The other optional arguments are ignored. The success
    /// handling matches ApiUpdateProfileInfo, including the PlayerPrefs writes.
    /// </summary>
    public IEnumerator ApiUpdateUserInfo(int typeInput, Action<bool, string> callback, string phoneNumbers = null, string fullName = null, string address = null, string email = null, string password = null, string userName = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", GetUserIdString());
        form.AddField("token", GetTokenString());
        switch (typeInput)
        {
            // Minus one, like any value outside zero to five, sends only the user id and token.
            case -1:
            default:
                break;
            case 0:
                form.AddField("fullname", fullName);
                break;
            case 1:
                form.AddField("phone", phoneNumbers);
                break;
            case 2:
                form.AddField("username", userName);
                break;
            case 3:
                form.AddField("email", email);
                break;
            case 4:
                form.AddField("address", address);
                break;
            case 5:
                form.AddField("password", password);
                break;
        }
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_INFO, form))
        {
            www.SetRequestHeader("product", "babischool");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_USER_INFO);
                callback(false, www.error);
            }
            else
            {
                ResponseMessage result = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    userInfo = JsonConvert.DeserializeObject<UserInfo>(resultText);
                    PlayerPrefs.SetInt(DataInfo.KEY_USER_ID, userInfo.info.id);
                    PlayerPrefs.SetInt(DataInfo.KEY_PROFILE_ID, userInfo.users[0].id);
                    PlayerPrefs.SetString(DataInfo.KEY_TOKEN, userInfo.access_token[0].token);
                    callback(true, result.message);
                }
                else
                {
                    callback(false, result.message);
                }
            }
        }
    }

    /// <summary>
    /// Takes the profile id and token from DataManager, not from the Get...String helpers.
    /// lessonReport is reset to an empty instance before the result code is checked, so after a
    /// response with any code other than 1 it holds an empty report, not the previous one.
    /// </summary>
    public IEnumerator ApiLessonReport(string lessonid, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_LESSON_REPORT, form))
        {
            www.SetRequestHeader("profileid", DataManager.Instance.jalnenixKeyProfile.profileid.ToString());
            www.SetRequestHeader("token", DataManager.Instance.jalnenixKeyProfile.token.ToString());
            www.SetRequestHeader("lessonid", lessonid);
            www.SetRequestHeader("product", "babischool");
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_LESSON_REPORT);
                callback(false);
            }
            else
            {
                lessonReport = new LessonReport();
                string resultText = www.downloadHandler.text;
                ResponseMessage result = new ResponseMessage();
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    lessonReport = JsonConvert.DeserializeObject<LessonReport>(resultText);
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
    /// Sends the level stored under "TextLevel", or "1" when none is stored. teacherComment is
    /// replaced by whatever the body parses to, with no result code check.
    /// </summary>
    public IEnumerator ApiTeacherCommentReport(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        string level = PlayerPrefs.GetString("TextLevel", "1");
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_TEACHER_COMMENT, form))
        {
            www.SetRequestHeader("level", level);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_TEACHER_COMMENT);
                callback(false);
            }
            else
            {
                teacherComment = new TeacherComment();
                string resultText = www.downloadHandler.text;
                teacherComment = JsonConvert.DeserializeObject<TeacherComment>(resultText);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Sends device, gender, subtitle and platform in the form body and always resolves true, so
    /// callers cannot use the result to detect failure. On a failed request dataConfig and the
    /// DataManager flags keep their earlier values.
    /// </summary>
    public async UniTask<bool> TaskGetConfig(string deviceid, string gender, string subtitle, string platform)
    {
        var continuation = new UniTaskCompletionSource<bool>();
        UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_GET_CONFIG, UnityWebRequest.kHttpVerbPOST);
        www.SetRequestHeader("lang", GetLanguageString());
        WWWForm form = new WWWForm();
        form.AddField("deviceid", deviceid);
        form.AddField("gender", gender);
        form.AddField("subtitle", subtitle);
        form.AddField("platform", platform);
        byte[] formData = form.data;
        www.uploadHandler = new UploadHandlerRaw(formData);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        // As in TaskValidateToken, a failed send is caught here and then handled through the error
        // flags.
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(true);
        }
        else
        {
            DataCMS dataCMS = new DataCMS();
            string resultText = www.downloadHandler.text;
            dataCMS = JsonConvert.DeserializeObject<DataCMS>(resultText);
            // dataConfig is assigned before any check, so a response whose code is not 1, or that
            // parses to null, still replaces it.
            dataConfig = dataCMS;
            if (dataCMS != null)
            {
                if (dataCMS.code == 1)
                {
                    if (dataCMS.data != null)
                    {
                        // Config nodes are applied only when the response is non-null, has code 1
                        // and has data. Each node is passed to SetConfigPackageLevel2 in list
                        // order.
                        List<NodeConfig> configs = dataCMS.data.configs;
                        foreach (NodeConfig node in configs)
                        {
                            SetConfigPackageLevel2(node);
                        }
                    }
                }
            }
            // Unity's object check skips this step when no instance exists. It runs after every
            // successful HTTP response, whatever the code.
            if (CasePushNotificationCtrls.instance)
                CasePushNotificationCtrls.instance.FetchDataFromConfig();
            continuation.TrySetResult(true);
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// Checks each node against four keys independently, so a node can only update the field whose
    /// key it matches. The two switches treat "on" in any letter case as true and any other
    /// non-empty value as false; an empty or null value leaves them unchanged. The day count falls
    /// back to 30 for empty or non-numeric values.
    /// </summary>
    private void SetConfigPackageLevel2(NodeConfig node)
    {
        //isOnPackage2
        if (node.key.Equals(SpecialPackageLevel2.KEY_IS_ON_PACKAGE2))
        {
            if (!string.IsNullOrEmpty(node.value))
            {
                if ("ON".Equals(node.value.ToUpper()))
                {
                    DataManager.Instance.jalnenixKeyBool.isOnPackage2 = true;
                }
                else
                {
                    DataManager.Instance.jalnenixKeyBool.isOnPackage2 = false;
                }
            }
        }
        if (node.key.Equals(SpecialPackageLevel2.KEY_IS_ON_GIFTPACKAGE2))
        {
            if (!string.IsNullOrEmpty(node.value))
            {
                if ("ON".Equals(node.value.ToUpper()))
                {
                    DataManager.Instance.jalnenixKeyBool.isOnGiftPackage2 = true;
                }
                else
                {
                    DataManager.Instance.jalnenixKeyBool.isOnGiftPackage2 = false;
                }
            }
        }
        // "45" sets 45, while "" or "abc" sets 30. A number of zero or below, such as "0" or "-5",
        // leaves the stored day count as it was.
        if (node.key.Equals(SpecialPackageLevel2.KEY_DAYS_PACKAGE2_OFF_POPUP))
        {
            if (string.IsNullOrEmpty(node.value))
            {
                DataManager.Instance.jalnenixKeyInt.dayPackageLevel2OffPopup = 30;
            }
            else
            {
                int days = 30;
                // TryParse sets days to zero when parsing fails, which is why the failure branch
                // sets 30 explicitly instead of using days.
                if (int.TryParse(node.value, out days))
                {
                    if (days > 0)
                    {
                        DataManager.Instance.jalnenixKeyInt.dayPackageLevel2OffPopup = days;
                    }
                }
                else
                {
                    DataManager.Instance.jalnenixKeyInt.dayPackageLevel2OffPopup = 30;
                }
            }
        }
        // The raw value is copied unparsed, so an empty or null value is stored as it is.
        if (node.key.Equals(JalnenixConfigAPI.KEY_RANGE_VERIFY_AGE_FREE_USER_MATH_NEW))
        {
            DataManager.Instance.jalnenixConfigAPI.rangeVerifyAgeFreeUserMathNew = node.value;
        }

    }

    /// <summary>
    /// Always resolves true. When the response has code 1 and data, a non-null first notification
    /// means the whole raw body is cached under KEY_NOTIFICATION, and an empty notify list clears
    /// the cache to an empty string. A null first entry, a different code or a failed request leave
    /// the earlier cache in place.
    /// </summary>
    public async UniTask<bool> TaskGetNotification()
    {
        var continuation = new UniTaskCompletionSource<bool>();
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_NOTIFY, form);
        www.SetRequestHeader("product", "babischool");
        www.SetRequestHeader("lang", GetLanguageString());
        www.SetRequestHeader("userid", DataManager.Instance.jalnenixKeyProfile.userId.ToString());
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(true);
        }
        else
        {
            MainNotification mainNotification = new MainNotification();
            string resultText = www.downloadHandler.text;
            mainNotification = JsonConvert.DeserializeObject<MainNotification>(resultText);
            if (mainNotification != null)
            {
                if (mainNotification.code == 1)
                {
                    if (mainNotification.data != null)
                    {
                        if (mainNotification.data.notify.Count > 0)
                        {
                            Notification notify = mainNotification.data.notify[0];
                            if (notify != null)
                            {
                                PlayerPrefs.SetString(DataNotification.KEY_NOTIFICATION, resultText);
                            }
                        }
                        else
                        {
                            PlayerPrefs.SetString(DataNotification.KEY_NOTIFICATION, "");
                        }
                    }
                }
            }
            continuation.TrySetResult(true);
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// Identifies the client by product, platform and device id headers. It caches the raw body
    /// under KEY_MKT_POPUP when the data list has items and clears it when the list is empty,
    /// without checking any result code. Null data or a failed request leave the earlier cache.
    /// </summary>
    public async UniTask<bool> TaskGetPopupMKT()
    {
        var continuation = new UniTaskCompletionSource<bool>();
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_POPUP_MKT, form);
        www.SetRequestHeader("product", "babikids");
        www.SetRequestHeader("lang", GetLanguageString());
        www.SetRequestHeader("platform", platform);
        www.SetRequestHeader("deviceid", deviceID);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(true);
        }
        else
        {
            DataMKT mainMKT = new DataMKT();
            string resultText = www.downloadHandler.text;
            mainMKT = JsonConvert.DeserializeObject<DataMKT>(resultText);
            if (mainMKT != null)
            {
                if (mainMKT.data != null)
                {
                    if(mainMKT.data.Count > 0)
                    {
                        PlayerPrefs.SetString(DataMKT.KEY_MKT_POPUP, resultText);
                    }
                    else
                    {
                        PlayerPrefs.SetString(DataMKT.KEY_MKT_POPUP, "");
                    }
                }
            }
            continuation.TrySetResult(true);
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// Uses the same endpoint and cache key as TaskGetPopupMKT, so whichever call finishes last
    /// decides what KEY_MKT_POPUP holds. This variant sends DataManager's profile id and token and
    /// checks resultCode: code 1 with non-null data caches the body even when the list is empty,
    /// and any other code clears it.
    /// </summary>
    public async UniTask<bool> TaskGetPopupMKTLorrorixClass()
    {
        var continuation = new UniTaskCompletionSource<bool>();
        WWWForm form = new WWWForm();
        UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_POPUP_MKT, form);
        www.SetRequestHeader("product", "babischool");
        www.SetRequestHeader("profileid", DataManager.Instance.jalnenixKeyProfile.profileid.ToString());
        www.SetRequestHeader("token", DataManager.Instance.jalnenixKeyProfile.token.ToString());
        www.SetRequestHeader("lang", GetLanguageString());
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(true);
        }
        else
        {
            DataMKT mainMKT = new DataMKT();
            string resultText = www.downloadHandler.text;
            mainMKT = JsonConvert.DeserializeObject<DataMKT>(resultText);
            if (mainMKT != null)
            {
                if (mainMKT.resultCode == 1)
                {
                    if (mainMKT.data != null)
                    {
                        PlayerPrefs.SetString(DataMKT.KEY_MKT_POPUP, resultText);
                    }
                }
                else
                {
                    PlayerPrefs.SetString(DataMKT.KEY_MKT_POPUP, "");
                }
            }
            continuation.TrySetResult(true);
        }
        www.Dispose();
        return await continuation.Task;
    }


    /// <summary>
    /// Sends the notification id, user id and title as form fields, not headers. The response and
    /// any error are ignored.
    /// </summary>
    public IEnumerator ApiMarkReadNotify(string id, string userId, string title)
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", userId);
        form.AddField("title", title);
        form.AddField("id", id);
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_MARK_READ_NOTIFY, form))
        {
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
        }
    }

    public IEnumerator ApiGetOTP(string phoneNumbers, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_OTP, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_OTP);
                callback(false, "");
            }
            else
            {
                ResponseMessage result = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    callback(true, result.message);
                }
                else
                {
                    callback(false, result.message);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as ApiGetOTP, adding the entered code as a header. Success means the server
    /// answered with resultCode 1.
    /// </summary>
    public IEnumerator ApiCheckOTP(string phoneNumbers, string otp, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_CHECK_OTP, form))
        {
            www.SetRequestHeader("phone", phoneNumbers);
            www.SetRequestHeader("otp", otp);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_CHECK_OTP);
                callback(false, "");
            }
            else
            {
                ResponseMessage result = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    callback(true, result.message);
                }
                else
                {
                    callback(false, result.message);
                }
            }
        }
    }

    /// <summary>
    /// A GET request that resolves true only when the server answers with resultCode 1. Unlike
    /// TaskValidateToken, a failed request resolves false here.
    /// </summary>
    public async UniTask<bool> ApiCheckUsingCodeB2B(string accountid)
    {
        var continuation = new UniTaskCompletionSource<bool>();
        UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_CHECK_USING_CODE_B2B, UnityWebRequest.kHttpVerbGET);
        www.SetRequestHeader("accountid", accountid);
        www.SetRequestHeader("lang", GetLanguageString());
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(false);
        }
        else
        {
            ResponseMessage result = new ResponseMessage();
            string resultText = www.downloadHandler.text;
            result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
            if (result.resultCode == 1)
            {
                continuation.TrySetResult(true);
            }
            else
            {
                continuation.TrySetResult(false);
            }
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// A GET request that sends only the language and resolves to whether resultCode is 1. The rest
    /// of the body is not stored anywhere.
    /// </summary>
    public async UniTask<bool> ApiGetDataMHBL()
    {
        var continuation = new UniTaskCompletionSource<bool>();
        UnityWebRequest www = new UnityWebRequest(LocalPathUtils.API_GET_DATA_MHBL, UnityWebRequest.kHttpVerbGET);
        www.SetRequestHeader("lang", GetLanguageString());
        www.downloadHandler = new DownloadHandlerBuffer();
        www.timeout = 5;
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(false);
        }
        else
        {
            ResponseMessage result = new ResponseMessage();
            string resultText = www.downloadHandler.text;
            result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
            if (result.resultCode == 1)
            {
                continuation.TrySetResult(true);
            }
            else
            {
                continuation.TrySetResult(false);
            }
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// Posts the user id and the two type values as form fields. A failed request resolves true,
    /// and only a server answer with a code other than 1 resolves false. No timeout is set, unlike
    /// the other UniTask calls.
    /// </summary>
    public async UniTask<bool> ApiSaveTypeUser(string userId, string typeUser, string typeGate)
    {
        var continuation = new UniTaskCompletionSource<bool>();
        WWWForm form = new WWWForm();
        form.AddField("userid", userId);
        form.AddField("type_user", typeUser);
        form.AddField("type_gate", typeGate);
        UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_SAVE_TYPE_USER, form);
        www.SetRequestHeader("lang", GetLanguageString());
        try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
        if (www.isNetworkError || www.isHttpError)
        {
            continuation.TrySetResult(true);
        }
        else
        {
            ResponseMessage result = new ResponseMessage();
            string resultText = www.downloadHandler.text;
            result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
            if (result.resultCode == 1)
            {
                continuation.TrySetResult(true);
            }
            else
            {
                continuation.TrySetResult(false);
            }
        }
        www.Dispose();
        return await continuation.Task;
    }

    /// <summary>
    /// dataListDevice is replaced by the parsed body with no result code check. The callback
    /// reports only whether the HTTP call succeeded.
    /// </summary>
    public IEnumerator ApiGetListDevice(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_LIST_DEVICE, form))
        {
            www.SetRequestHeader("userId", GetUserIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_LIST_DEVICE);
                callback(false);
            }
            else
            {
                dataListDevice = new DataListDevice();
                string resultText = www.downloadHandler.text;
                dataListDevice = JsonConvert.DeserializeObject<DataListDevice>(resultText);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Same callback pattern as ApiGetOTP: the server's message with true only for resultCode 1,
    /// and an empty message on a network error.
    /// </summary>
    public IEnumerator ApiDeleteDevice(string deviceid, Action<bool, string> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_DELETE_DEVICE, form))
        {
            www.SetRequestHeader("userId", GetUserIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("deviceid", deviceid);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_DELETE_DEVICE);
                callback(false, "");
            }
            else
            {
                ResponseMessage result = new ResponseMessage();
                string resultText = www.downloadHandler.text;
                result = JsonConvert.DeserializeObject<ResponseMessage>(resultText);
                if (result.resultCode == 1)
                {
                    callback(true, result.message);
                }
                else
                {
                    callback(false, result.message);
                }
            }
        }
    }

    /// <summary>
    /// The body is expected to be a JSON array and is parsed into a list with the same lenient
    /// settings as the profile, so absent or null fields keep their defaults.
    /// </summary>
    public IEnumerator ApiGetStickerTopic(Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_STICKER_TOPIC_CLASS, form))
        {
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_STICKER_TOPIC_CLASS);
                callback(false);
            }
            else
            {
                var jsonSetting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                string resultText = www.downloadHandler.text;
                dataListStickerTopic = JsonConvert.DeserializeObject<List<DataListStickerTopic>>(resultText, jsonSetting);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Sends the hash, key and value as headers. The body is never read, so any successful HTTP
    /// response counts as success, even one the server rejected.
    /// </summary>
    public IEnumerator ApiUpdateUserSetting(string hash, string key, string value, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_UPDATE_USER_SETTING, form))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("hash", hash);
            www.SetRequestHeader("key", key);
            www.SetRequestHeader("value", value);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_UPDATE_USER_SETTING);
                callback(false);
            }
            else
            {
                callback(true);
            }
        }
    }

    /// <summary>
    /// dataGetUserSeting is replaced by the parsed body, and the callback reports true for any
    /// successful HTTP response, whatever the body contains.
    /// </summary>
    public IEnumerator ApiGetUserSetting(string hash, string key, Action<bool> callback)
    {
        WWWForm form = new WWWForm();
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_USER_SETTING, form))
        {
            www.SetRequestHeader("profileid", GetProfileIdString());
            www.SetRequestHeader("token", GetTokenString());
            www.SetRequestHeader("hash", hash);
            www.SetRequestHeader("key", key);
            www.SetRequestHeader("lang", GetLanguageString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + LocalPathUtils.API_GET_USER_SETTING);
                callback(false);
            }
            else
            {
                dataGetUserSeting = new DataGetUserSeting();
                string resultText = www.downloadHandler.text;
                dataGetUserSeting = JsonConvert.DeserializeObject<DataGetUserSeting>(resultText);
                callback(true);
            }
        }
    }
}
