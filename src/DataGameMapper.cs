using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using QuanoLio;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads one lesson part for play: its game list (the step ids), each step's JSON into
/// APIRequest.dicData and each step's media into GameDataPool, the files kept under
/// persistentDataPath/{GameData, AudioClip, VideoGame}/{lessonId}. A file already on disk is read
/// from there unless the download is forced. The running downloads are kept by part, part code,
/// gender and flow, so a second request for the same part joins the running one.
/// </summary>
public class DataGameMapper
{
    private static readonly List<DataGameMapper> instances = new List<DataGameMapper>();
    private static CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    private int partId;
    private string partCode, gender, flow;
    private Action<string, int, string> onDownloadError, onDownloadSuccess;
    // The part's files: where each comes from, where it is kept, and how it joins GameDataPool.
    private readonly List<(string url, string path, Action<byte[]> load)> files = new List<(string, string, Action<byte[]>)>();
    private int filesLoaded;

    /// <summary>The share of the part's files loaded so far, 0 to 1.</summary>
    public float Progress => files.Count == 0 ? 0 : filesLoaded / (float)files.Count;

    public static bool IsInstanceExists(int partId, string partCode, string gender, string flow)
    {
        return GetInstanceByPartId(partId, partCode, gender, flow) != null;
    }

    public static DataGameMapper GetInstanceByPartId(int partId, string partCode, string gender, string flow)
    {
        return instances.Find(m => m.partId == partId && m.partCode == partCode && m.gender == gender && m.flow == flow);
    }

    /// <summary>Cancels every running download; their callbacks are not called.</summary>
    public static void UseCancellationTokenSource()
    {
        cancellationTokenSource.Cancel();
        cancellationTokenSource = new CancellationTokenSource();
        instances.Clear();
    }

    public void AddInstance(DataGameMapper dataGameMapper)
    {
        instances.Add(dataGameMapper);
    }

    public void RegisterDownloadError(Action<string, int, string> callback)
    {
        onDownloadError += callback;
    }

    public void RegisterDownloadSuccess(Action<string, int, string> callback)
    {
        onDownloadSuccess += callback;
    }

    /// <summary>
    /// Ends with statusDoneResources set and the success callbacks (part code, part id, ""), or with
    /// the error callbacks (what failed, part id, error). force fetches again the files on disk.
    /// </summary>
    public async UniTaskVoid StartNewData(int partId, bool force = false)
    {
        CancellationToken token = cancellationTokenSource.Token;
        PartResourcesStatus status = LessonAndPartIdentity.partIdentity.Find(p => p.partIdentity == partId);
        this.partId = partId;
        partCode = status.currentPartCode;
        // The part is kept for the learner's gender and L1 flow, which the part list is asked for.
        status.currentGender = gender = APIRequest.instance.GetGenderString();
        status.currentFlow = flow = APIRequest.instance.GetCurrentFlow();

        string failed = await Download(status, force, token);
        if (token.IsCancellationRequested) return;
        instances.Remove(this);
        if (failed != null)
        {
            onDownloadError?.Invoke(failed, partId, "download failed: " + failed);
            return;
        }
        status.statusDoneResources = true;
        onDownloadSuccess?.Invoke(partCode, partId, "");
    }

    /// <summary>Returns what failed, or null.</summary>
    private async UniTask<string> Download(PartResourcesStatus status, bool force, CancellationToken token)
    {
        if (!await APIRequest.instance.TaskGetListGame(partId)) return "game list of part " + partId;
        if (token.IsCancellationRequested) return null;
        status.listStepsId = APIRequest.instance.dataListGame.games.Select(g => g.id).ToList();
        string lessonId = DataManager.Instance.jalnenixKeyInt.idLesson.ToString();
        foreach (int stepId in status.listStepsId)
        {
            bool? done = null;
            string mainUrl = null;
            APIRequest.instance.StartCoroutine(APIRequest.instance.ApiGetGameInfo(stepId, (isDone, id, url) => { done = isDone; mainUrl = url; }));
            await UniTask.WaitUntil(() => done != null);
            if (token.IsCancellationRequested) return null;
            if (done == false) return "game " + stepId;
            AddStepFiles(stepId.ToString(), APIRequest.instance.dicData[stepId.ToString()], mainUrl, lessonId);
        }

        DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD += files.Count;
        foreach (var file in files)
        {
            byte[] bytes = force || !File.Exists(file.path) ? await Fetch(file.url, file.path) : File.ReadAllBytes(file.path);
            if (token.IsCancellationRequested) return null;
            if (bytes == null) return file.url;
            file.load(bytes);
            filesLoaded++;
            DEFINESchool.TOTAL_FILE_DOWNLOADED++;
        }
        return null;
    }

    /// <summary>
    /// The media of a step, named as the games look them up: the bundle (pack_file) or the video
    /// ApiGetGameInfo chose, the background (image), per question its picture ("quesImg") and audio
    /// ("audio"), both named by question id, per answer option its picture and audio ("step{answer
    /// id}", named by option index) and per selection item its picture ("select{id}").
    /// </summary>
    private void AddStepFiles(string stepId, Data data, string mainUrl, string lessonId)
    {
        GameResources resources = new GameResources();
        GameDataPool.resources[stepId] = resources;
        string gameData = Folder("GameData", lessonId), audioClip = Folder("AudioClip", lessonId);
        if (!string.IsNullOrEmpty(data.pack_file))
        {
            string bundle = Path.Combine(gameData, stepId + ".bundle");
            files.Add((mainUrl, bundle, bytes => resources.mBundleDataPath = bundle));
        }
        else if (!string.IsNullOrEmpty(mainUrl))
        {
            string video = Path.Combine(Folder("VideoGame", lessonId), stepId + ".mp4");
            // The video step reads it as "video", the other games as their background "videoBg".
            var videos = new List<Video_Details> { new Video_Details { resourceName = "0", url_Video = video } };
            files.Add((mainUrl, video, bytes => resources.allVideo["video"] = resources.allVideo["videoBg"] = videos));
        }
        AddSprite(resources, "bg", "0", data.image, gameData, stepId);
        for (int i = 0; i < (data.questions?.Count ?? 0); i++)
        {
            Question question = data.questions[i];
            AddSprite(resources, "quesImg", question.id.ToString(), question.image, gameData, stepId);
            // Named "{step}A{round}.mp3", the file the speaking game plays as its prompt.
            AddAudio(resources, "audio", question.id.ToString(), question.audio, Path.Combine(audioClip, stepId + "A" + i + ".mp3"));
        }
        foreach (Answer answer in data.answers ?? new List<Answer>())
        {
            for (int i = 0; i < answer.resource.Count; i++)
            {
                AddSprite(resources, "step" + answer.id, i.ToString(), answer.resource[i].image, gameData, stepId);
                AddAudio(resources, "step" + answer.id, i.ToString(), answer.resource[i].audio, Path.Combine(audioClip, stepId + "A" + answer.id + "_" + i + ".mp3"));
            }
        }
        foreach (AdditionalItems selection in data.selections ?? new List<AdditionalItems>())
        {
            for (int i = 0; i < selection.resource.Count; i++)
            {
                AddSprite(resources, "select" + selection.id, i.ToString(), selection.resource[i].image, gameData, stepId);
            }
        }
    }

    private void AddSprite(GameResources resources, string group, string name, string url, string folder, string stepId)
    {
        if (string.IsNullOrEmpty(url)) return;
        Sprite_Details item = new Sprite_Details { resourceName = name };
        Group(resources.allSprite, group).Add(item);
        files.Add((url, Path.Combine(folder, stepId + "_" + group + "_" + name + ".png"), bytes =>
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            item.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
        }));
    }

    private void AddAudio(GameResources resources, string group, string name, string url, string path)
    {
        if (string.IsNullOrEmpty(url)) return;
        Audio_Details item = new Audio_Details { resourceName = name };
        Group(resources.allAudio, group).Add(item);
        files.Add((url, path, bytes => item.audio = NAudioPlayer.FromMp3Data(bytes)));
    }

    private static List<T> Group<T>(Dictionary<string, List<T>> groups, string name)
    {
        if (!groups.TryGetValue(name, out List<T> group)) groups[name] = group = new List<T>();
        return group;
    }

    private static string Folder(string kind, string lessonId)
    {
        return Path.Combine(Application.persistentDataPath, kind, lessonId);
    }

    /// <summary>Downloads a file and keeps it at path; null on a network or HTTP error.</summary>
    private static async UniTask<byte[]> Fetch(string url, string path)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error + " " + url);
                return null;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, www.downloadHandler.data);
            return www.downloadHandler.data;
        }
    }
}
