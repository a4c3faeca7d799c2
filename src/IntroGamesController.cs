/*
 * Caches part and lesson media to local storage, reads it back as audio clips and sprites, and
 * submits a part's score. GetGameDatasByPart waits for the part request and then starts
 * DownloadResourcesInPart without waiting for it. That method walks the part info held on
 * APIRequest.instance and passes each URL that passes the domain check to SaveFile, one at a time.
 * SaveFile and the two loaders map URLs to the same paths under one folder, so GetAudioClip and
 * GetSprite return null until a file exists at that URL's path. UpPointByPart averages the step
 * points held on APIRequest.instance.upPoint, records the average under the part code and sends it
 * with the serialized steps.
 */
using Cysharp.Threading.Tasks;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class IntroGamesController
{
    /// <summary>
    /// Folder name passed to LocalPathUtils for every cached file, so downloads and lookups resolve
    /// to the same paths.
    /// </summary>
    private static string folderPath = "GamesByPart";

    public static async UniTaskVoid GetGameDatasByPart(int mPartId)
    {
        // Ids of zero or below are ignored and no request is made.
        if (mPartId <= 0) return;
        // Media downloads start only when the part request reports success, and they run in the
        // background, so this method does not wait for them.
        var mState = await APIRequest.instance.TaskGetSchoolPartStikerBg(mPartId);
        if (mState)
        {
            DownloadResourcesInPart(mPartId).Forget();
        }
    }

    public static async UniTaskVoid GetLessonOverviewAPI(int mLessonId)
    {
        if (mLessonId <= 0) return;
        // The request is not awaited. Its callback downloads the finish sticker only if the
        // request succeeded, the stored lesson overview is valid for this id and the URL passes
        // the domain check.
        APIRequest.instance.TaskGetTutorialSchool(mLessonId, (_isDone) =>
        {
            if (_isDone &&
            APIRequest.instance.IsValidLessonOverview(mLessonId) &&
            LocalPathUtils.IsDomainExists(APIRequest.instance.dataTutorialSchool.data.stickerFinishUrl))
            {
                SaveFile(APIRequest.instance.dataTutorialSchool.data.stickerFinishUrl).Forget();
            }
        }).Forget();
    }

    private static async UniTaskVoid DownloadResourcesInPart(int mPartId)
    {
        // Does nothing unless the stored part info is valid for this id.
        if (APIRequest.instance.IsValidPartInfo(mPartId))
        {
            if (LocalPathUtils.IsDomainExists(APIRequest.instance.school_PartInfo.data.urlStickerBg))
            {
                await SaveFile(APIRequest.instance.school_PartInfo.data.urlStickerBg);
            }
            if (APIRequest.instance.school_PartInfo.data.lstGame != null &&
            APIRequest.instance.school_PartInfo.data.lstGame.Count > 0)
            {
                // Files are fetched strictly one after another: the sticker background first, then
                // for each game its audio followed by each round's Vietnamese question, English
                // question and sticker. The boolean result of each SaveFile is discarded and the
                // walk moves on to the next URL.
                foreach (School_StepDetail school_StepDetail in APIRequest.instance.school_PartInfo.data.lstGame)
                {
                    if (LocalPathUtils.IsDomainExists(school_StepDetail.audioUrlVn))
                    {
                        await SaveFile(school_StepDetail.audioUrlVn);
                    }
                    // Null or empty round lists are skipped.
                    if (school_StepDetail.roundList != null &&
                    school_StepDetail.roundList.Count > 0)
                    {
                        foreach (School_RoundDetail school_RoundDetail in school_StepDetail.roundList)
                        {
                            if (LocalPathUtils.IsDomainExists(school_RoundDetail.questionUrlVn))
                            {
                                await SaveFile(school_RoundDetail.questionUrlVn);
                            }
                            if (LocalPathUtils.IsDomainExists(school_RoundDetail.questionUrlEn))
                            {
                                await SaveFile(school_RoundDetail.questionUrlEn);
                            }
                            if (LocalPathUtils.IsDomainExists(school_RoundDetail.stickerUrl))
                            {
                                await SaveFile(school_RoundDetail.stickerUrl);
                            }
                        }
                    }
                }
            }
        }
    }

    private static string GetLocalPathFromURL(string url)
    {
        return LocalPathUtils.GetIntroGamesLocalPath(folderPath, url);
    }

    private static async UniTask<bool> SaveFile(string url)
    {
        // A file that already exists counts as cached and no request is made, so a file is never
        // downloaded again once it is present.
        string fileName = GetLocalPathFromURL(url);
        if (File.Exists(fileName))
        {
            return true;
        }
        else using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                // The target directory must exist before DownloadHandlerFile opens the file.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // The response body is streamed straight to the cache path, and removeFileOnAbort
                // deletes the partial file if the request is aborted.
                webRequest.downloadHandler = new DownloadHandlerFile(fileName)
                {
                    removeFileOnAbort = true
                };

                try
                {
                    // UniTask raises an exception when the request fails, which is handled by the
                    // catch below.
                    await webRequest.SendWebRequest();
                }
                catch (Exception)
                {
                    webRequest.Dispose();
                    // The local file written for an HTTP error response is removed so that it is not
                    // treated as cached next time.
                    File.Delete(fileName);
                    return false;
                }

                // Covers failures that are reported through the request's error flags rather than
                // an exception.
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    return false;
                }

                return true;
            }
    }

    public static async UniTask<AudioClip> GetAudioClip(string url)
    {
        string fileName = GetLocalPathFromURL(url);
        // Returns null when no cached file exists for this URL.
        if (!File.Exists(fileName)) return null;

        // The clip is requested from the URL itself as MPEG. Its raw bytes are then decoded by
        // NAudioPlayer.FromMp3Data.
        using (UnityWebRequest webRequest = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
        {
            try
            {
                await webRequest.SendWebRequest();
            }
            catch (Exception)
            {
                webRequest.Dispose();
                return null;
            }

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                return null;
            }

            AudioClip clip;
            // A decoding failure gives null instead of an exception.
            try
            {
                clip = NAudioPlayer.FromMp3Data(webRequest.downloadHandler.data);
            }
            catch (Exception) { clip = null; }
            return clip;
        }
    }

    public static async UniTask<Sprite> GetSprite(string url)
    {
        string fileName = GetLocalPathFromURL(url);
        // Same cache check as in GetAudioClip.
        if (!File.Exists(fileName)) return null;
        using (UnityWebRequest webRequest = new UnityWebRequest(url))
        {
            // Passing false asks for a texture whose pixels script cannot read.
            DownloadHandlerTexture texDl = new DownloadHandlerTexture(false);
            webRequest.downloadHandler = texDl;

            try
            {
                await webRequest.SendWebRequest();
            }
            catch (Exception)
            {
                webRequest.Dispose();
                return null;
            }

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                return null;
            }

            Texture2D texture2D = texDl.texture;
            // The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
            return Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.one / 2);
        }
    }

    public static async UniTaskVoid UpPointByPart()
    {
        // A missing profile or user id becomes "-1" and a missing token an empty string, and these
        // values are still sent.
        string idStudent = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
        string tokenSign = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string _accountId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();
        string idUnit = DataManager.Instance.getIdUnit().ToString();
        string idLesson = DataManager.Instance.getIdLesson().ToString();
        string idPart = DataManager.Instance.getIdPart().ToString();
        string _speakingType = DataManager.Instance.getIdLevel().ToString();
        string codePart = DataManager.Instance.getPartCode();
        float score_total_part = CalAvgPoint();
        // float.ToString uses the current culture, so the decimal separator in a value such as
        // 87.5 depends on the device settings.
        string score = score_total_part.ToString();
        // The value is added or overwritten, so the dictionary keeps the last average submitted
        // for each part code.
        if (!DataManager.Instance.jalnenixDictionary.dicTotalPart.ContainsKey(codePart))
        {
            DataManager.Instance.jalnenixDictionary.dicTotalPart.Add(codePart, score_total_part);
        }
        else
        {
            DataManager.Instance.jalnenixDictionary.dicTotalPart[codePart] = score_total_part;
        }
        // The whole steps collection is sent to the server as JSON together with the averaged
        // score.
        string arrSteps = Newtonsoft.Json.JsonConvert.SerializeObject(APIRequest.instance.upPoint.steps);
        // The upload is started without waiting, and its result is not checked here.
        APIRequest.instance.TaskUpPointWhenSkip(idStudent, tokenSign, _speakingType, idUnit, idLesson, idPart, score, arrSteps, _accountId).Forget();
    }

    /// <summary>
    /// Plain mean of all step points, e.g. 80, 90 and 100 give 90; with no steps it is 0.
    /// </summary>
    private static float CalAvgPoint()
    {
        float totalPointOfAllPart = 0.00f;

        foreach (StepInfo stepInfo in APIRequest.instance.upPoint.steps.Values)
        {
            totalPointOfAllPart += stepInfo.point;
        }

        return APIRequest.instance.upPoint.steps.Values.Count > 0 ? totalPointOfAllPart / APIRequest.instance.upPoint.steps.Values.Count : 0;
    }
}
