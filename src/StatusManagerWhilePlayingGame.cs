/*
 * Runs one lesson part as a sequence of step games. Start asks a DataGameMapper to fetch the
 * part's data. Its success callback sets _StartInstantiateGames, which runs CreateListPartGame to
 * build each step as a GameObject, from an asset bundle file or from a prefab. Each game's end,
 * score, intro and round callbacks are wired back into this component. Scores go into
 * APIRequest.instance.upPoint, which PrepareUpPointObj rebuilds before any game loads. serialStep
 * marks the active entry of listGame; NextStep advances it, and once it passes the last game,
 * OnPartEnded leaves the scene. The quit panel, intro panel and round stickers pause through
 * OnApplicationPause, and the intro and sticker panels resume through OnContinueAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Config.Game;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using QuanoLio;
using Cysharp.Threading.Tasks;
using Game_1_Demo;
using MiniGameFrameWork;
using MontageGame;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.Video;
using FlashCardWord;

/// <summary>
/// Most members are virtual or protected, so a subclass can replace loading, pausing and navigation
/// while sharing listGame, listAssetBundle, serialStep and mGamePlaceholder with this code.
/// </summary>
public class StatusManagerWhilePlayingGame : MonoBehaviour
{
    public LoadingPanelController loadingPanelController;
    public CustomSpeechRecognizer customSpeechRecognizer;

    /// <summary>
    /// Built in listStepsId order. Racing extra games, bundle mini games without an EduMiniGame
    /// component, and story games that fail to load are not added.
    /// </summary>
    protected List<GameObject> listGame = new List<GameObject>();
    /// <summary>
    /// Bundles kept open while their games run; UnloadAllBundle unloads each with true, which also
    /// destroys the assets loaded from it.
    /// </summary>
    protected List<AssetBundle> listAssetBundle = new List<AssetBundle>();
    /// <summary>
    /// Setting true starts CreateListPartGame and at once stores false again, so reading the
    /// property afterwards returns false and every later assignment of true starts another run;
    /// assigning false only stores it.
    /// </summary>
    public bool _StartInstantiateGames
    {
        get { return _startInstantiateGames; }

        set
        {
            _startInstantiateGames = value;
            if (_startInstantiateGames)
            {
                _startInstantiateGames = false;
                StartCoroutine(CreateListPartGame());
            }
        }
    }

    /// <summary>
    /// Material given to the star explosion particle renderers in ChangeShaderTypeOnSpineAnim.
    /// </summary>
    public Material newMat2;
    /// <summary>
    /// Parent of every step game except the racing extra game, and the root searched by
    /// ChangeShaderTypeOnSpineAnim.
    /// </summary>
    public Transform gameRoot;
    /// <summary>
    /// Canvas where Pause and Next Game button attached, default for storage effect: leaf, fruit, coin,...
    /// </summary>
    public Transform canvas_2;
    public GameObject buttonPause;
    public GameObject btnBack;
    public GameObject mCheatNextBtn;
    [SerializeField]
    protected GameObject SkipVideoButton;
    public GameObject buttonPanelSkip;
    [SerializeField]
    protected GameObject loading;
    public GameObject panelQuitPrefab;
    /// <summary>
    /// Its contents are discarded and released once all step games are built.
    /// </summary>
    public RenderTexture videoTexture;
    /// <summary>
    /// Prefabs indexed directly by platform id for steps without a bundle path, so the list order
    /// must match the platform numbers; platform 6 is loaded from Resources instead, and an id past
    /// the end of the list throws.
    /// </summary>
    public List<GameObject> GameType;
    public List<GameObject> listCharacter;

    [SerializeField] private GameProgressSchool _gameProgressSchool;
    [SerializeField] private GameSubSchool _gameSubSchool;
    /// <summary>
    /// Index of the active step in listGame. Start sets it to 0 and only NextStep increments it, so
    /// after the last step it equals listGame.Count; every index into listGame first compares it
    /// with Count.
    /// </summary>
    protected int serialStep;
    protected bool _startInstantiateGames;
    /// <summary>
    /// Hand-off slot: a coroutine cannot return a value, so LoadMiniGame and LoadExtraGame leave
    /// the object they create here, and CreateListPartGame picks it up and clears it.
    /// </summary>
    protected GameObject mGamePlaceholder;

    /// <summary>
    /// Whether subtitles are showing; OpenGameSub toggles it and ResetSub clears it.
    /// </summary>
    private bool _isShowSub;

    /// <summary>
    /// -1 until Start reads the part id from DataManager.
    /// </summary>
    private int mCurrentPartId = -1;
    /// <summary>
    /// Last round a game reported through GetCurrentRound. The guide helpers ask for round
    /// mCurrentRound + 1, so the start value -1 asks for round 0 and a reported 2 asks for round 3.
    /// </summary>
    private int mCurrentRound = -1;
    /// <summary>
    /// The LessonAndPartIdentity entry for this part; its listStepsId fixes the order of steps,
    /// games and score keys.
    /// </summary>
    private PartResourcesStatus mCurrentPartResources;

    public GameObject mDefaultCamera;
    public GameObject mDefaultCanvas;

    // Adjust System Start
    [SerializeField] private IntroPanelController mIntroStep;
    [SerializeField] private RoundStickerPanelController mRoundSticker;

    [SerializeField] private GameObject mGuideVnButton;
    [SerializeField] private AudioSource mVoiceSource;
    [SerializeField] private AudioClip mDefaultClip;
    [SerializeField] private Transform mStickerCanvas;
    /// <summary>
    /// Step and round pairs whose sticker was already shown, so each pair shows its sticker once
    /// while this component lives.
    /// </summary>
    private List<StickerRoundDisplay> mShowStickerList;
    // Adjust System End
    public GameObject mExtraPlaceholder;

    void Awake()
    {
        // Created in Awake so the list exists before any round callback can reach
        // IsStickerDisplayed.
        mShowStickerList = new List<StickerRoundDisplay>();

    }
    void Start()
    {
        // Clears the shared download counters before this part starts a download of its own.
        DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
        DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
        mCurrentPartId = DataManager.Instance.getIdPart();
        // The rest of Start reads statusDoneResources from this entry, and CreateListPartGame and
        // PrepareUpPointObj read its listStepsId.
        mCurrentPartResources = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == mCurrentPartId);
        
        DataManager.Instance.ResetShowPopup();
        serialStep = 0;

        // The pause button toggles the quit panel: when it creates the panel it passes true and
        // pauses the game, when it destroys an open panel it passes false and resumes.
        buttonPause.GetComponent<Button>().onClick.AddListener(() =>
        {
            CheckAndCreatePanelQuit((bool res) =>
            {
                OnApplicationPause(res);
            });
        });

        // Adjust System Start
        if (mIntroStep)
        {
            // When the intro panel ends, DoActionAfterIntroEnd resumes the step that
            // StartIntroByStep paused.
            mIntroStep.RegisterIntroEndCallback(DoActionAfterIntroEnd);
        }
        // Adjust System End


        if (mCurrentPartResources.statusDoneResources)
        {
            // Both branches start the same download with the same success callback; only when the
            // part's resources are not marked done is the mapper also handed to the loading panel,
            // which then shows its progress.
            DataGameMapper dataGameMapper = new DataGameMapper();
            dataGameMapper.AddInstance(dataGameMapper);
            // The callback ignores its arguments; setting the property is what starts building the
            // games.
            dataGameMapper.RegisterDownloadSuccess((partCode, partId, message) => _StartInstantiateGames = true);
            // Forget runs the download without awaiting it, so Start goes on at once and games are
            // built later from the callback.
            dataGameMapper.StartNewData(mCurrentPartId).Forget();
        }
        else
        {
            DataGameMapper dataGameMapper = new DataGameMapper();
            dataGameMapper.AddInstance(dataGameMapper);
            dataGameMapper.RegisterDownloadSuccess((partCode, partId, message) => _StartInstantiateGames = true);
            dataGameMapper.StartNewData(mCurrentPartId).Forget();
            //show progress Games

            loadingPanelController.SetCurrentDownloadGames(dataGameMapper);
            loadingPanelController.isStartGetResourcesGame = true;
        }

        // Hidden until CreateListPartGame has built every game and turns it back on.
        buttonPause.SetActive(false);

        // The cheat next button is shown only when AppConfig allows moving to the next game.
        if (AppConfig.GetInstance().mAllowNextGame)
        {
            mCheatNextBtn.SetActive(true);
        }
        else
        {
            mCheatNextBtn.SetActive(false);
        }

        MaterialUpdater materialUpdater = new MaterialUpdater();
        // The same updater runs again at the end of CreateListPartGame, after the step games
        // exist.
        StartCoroutine(materialUpdater.UpdateDeprecatedMaterials());

        // Adjust System Start
        if (mRoundSticker)
        {
            // The round sticker loads this part's background here; its resume callback is
            // DoActionAfterShowRoundSticker.
            mRoundSticker.LoadBg(mCurrentPartId);
            mRoundSticker.RegisterResumeGameCallback(DoActionAfterShowRoundSticker);
        }
        // Adjust System End

    }

    #region System
    /// <summary>
    /// The null check lets scenes without a loading object call this, as UnloadAllBundle does on
    /// destroy.
    /// </summary>
    public virtual void ShowLoading(bool _isShow)
    {
        if (loading)
        {
            loading.SetActive(_isShow);
        }
    }

    public virtual void ShowSkipVideoButton()
    {
        // Shown only when both flags on DataManager.Instance.jalnenixConfigL1 are set.
        if (DataManager.Instance.jalnenixConfigL1.isL1 && DataManager.Instance.jalnenixConfigL1.isInFirstPart)
        {
            if (SkipVideoButton)
            {
                SkipVideoButton.SetActive(true);
            }
        }
    }

    public virtual void HideSkipVideoButton()
    {
        // Returns early outside the game scene, and while a quit panel exists, so the skip button
        // stays visible under that panel.
        if (!Define.getNameScene().Equals(Define.SCENE_GAME))
        {
            return;
        }

        if (GameObject.FindGameObjectWithTag("PanelQuit"))
        {
            return;
        }

        if (SkipVideoButton)
        {
            SkipVideoButton.SetActive(false);
        }
    }

    private void Update()
    {
        // The Escape key toggles the quit panel just as the pause button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CheckAndCreatePanelQuit((bool res) =>
            {
                OnApplicationPause(res);
            });
        }

    }
    //------------ End  system funtion part -------
    #endregion

    public virtual IEnumerator LoadMiniGame(string bundleDatapath, Transform parent, string bundleId)
    {
        // Starts freeing unused assets before the new bundle loads; the returned operation is not
        // awaited.
        Resources.UnloadUnusedAssets();
        AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
        yield return assetBundleRequest;
        AssetBundle myLoadedAssetBundle = assetBundleRequest.assetBundle;
        // Recovery path: delete the unreadable file, mark the part's resources not done, start a
        // forced download, wait until that entry is marked done again, then try the load once
        // more. If the second load also fails, no game is created.
        if (myLoadedAssetBundle == null)
        {
            // Not awaited; DeletedFile opens the file exclusively first, and if that fails its
            // exception does not reach this coroutine.
            DeletedFile(bundleDatapath).Forget();
            // Recovery runs only when the part list has entries; otherwise the bundle stays null
            // and the method ends.
            if (LessonAndPartIdentity.partIdentity != null && LessonAndPartIdentity.partIdentity.Count > 0)
            {
                int partId = mCurrentPartId;
                PartResourcesStatus partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                partResourcesStatus.statusDoneResources = false;
                DataGameMapper dataGameMapper = new DataGameMapper();
                dataGameMapper.StartNewData(partId, true).Forget();
                partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                // WaitUntil checks the flag once per frame, so the coroutine stays suspended until
                // the download marks the entry done.
                yield return new WaitUntil(() => (partResourcesStatus.statusDoneResources));
                assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleDatapath);
                yield return assetBundleRequest;
                myLoadedAssetBundle = assetBundleRequest.assetBundle;
            }
        }

        if (myLoadedAssetBundle != null)
        {
            // The bundle must hold a GameObject asset named "MiniGame".
            AssetBundleRequest gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("MiniGame");
            yield return gameLoadingRequest;
            GameObject loadedGame = gameLoadingRequest.asset as GameObject;
            if (loadedGame != null)
            {
                // Instantiated inactive; NextStep or the end of CreateListPartGame activates it
                // when its step comes up.
                mGamePlaceholder = Instantiate(loadedGame, parent.transform);
                mGamePlaceholder.gameObject.name = "MiniGame";
                mGamePlaceholder.gameObject.SetActive(false);
                // Only a bundle whose prefab was instantiated is tracked here for unloading.
                listAssetBundle.Add(myLoadedAssetBundle);
            }

        }
        else
        {
            yield return null;
        }
    }

    protected virtual async UniTaskVoid DeletedFile(string bundleDatapath)
    {
        // Opening with FileShare.None checks that no other handle holds the file before deleting
        // it.
        FileInfo fi = new FileInfo(bundleDatapath);
        FileStream fileStream = null;
        try
        {
            fileStream = fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        }
        catch (IOException)
        {
            // A lock or other IO failure is rethrown with the path, and the delete is skipped
            // because the stream stays null.
            throw new IOException("DeletedFile Exeption: " + bundleDatapath);
        }
        finally
        {
            if (fileStream != null)
            {
                /* If the file isn't locked, then delete it. */
                Debug.LogError("LoadMiniGame CheckFile CLOSE File");
                // The exclusive handle is closed first, since File.Delete is called on the same
                // path right after.
                fileStream.Close();
                try
                {
                    if (File.Exists(bundleDatapath))
                    {
                        File.Delete(bundleDatapath);
                    }
                }
                catch (Exception e)
                {
                    // Any delete failure is rethrown with the path and the original message.
                    throw new NullReferenceException("DeletedFile Exeption: " + bundleDatapath + ", " + e.Message);
                }
            }
            else
            {
                Debug.LogError("LoadMiniGame CheckFile File is Null");
            }
        }

        await UniTask.Delay(10);
    }

    protected virtual IEnumerator LoadExtraGame(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        // Tracing builds a "TracingGame" under parent whose end calls NextStep; racing builds a
        // "GameExtra" under mExtraPlaceholder whose end calls OnExtraGameDone and so ends the
        // whole part. Other platforms create nothing.
        switch (platformID)
        {
            case eGamePlatform.G_PLATFORM_EXTRA_TRACING:
                AssetBundleCreateRequest tracingBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                yield return tracingBundleRequest;
                AssetBundle tracingAssetBundle = tracingBundleRequest.assetBundle;
                // Same delete, forced download, wait and single retry as in LoadMiniGame, here
                // without the check for an empty part list.
                if (tracingAssetBundle == null)
                {
                    DeletedFile(bundleData).Forget();
                    int partId = mCurrentPartId;
                    PartResourcesStatus partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                    partResourcesStatus.statusDoneResources = false;
                    DataGameMapper dataGameMapper = new DataGameMapper();
                    dataGameMapper.StartNewData(partId, true).Forget();
                    partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                    yield return new WaitUntil(() => (partResourcesStatus.statusDoneResources));
                    tracingBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                    yield return tracingBundleRequest;
                    tracingAssetBundle = tracingBundleRequest.assetBundle;
                }

                if (tracingAssetBundle != null)
                {
                    AssetBundleRequest gameLoadingRequest = tracingAssetBundle.LoadAssetAsync<GameObject>("TracingGame");
                    yield return gameLoadingRequest;
                    GameObject loadedGame = gameLoadingRequest.asset as GameObject;
                    if (loadedGame != null)
                    {
                        mGamePlaceholder = Instantiate(loadedGame, parent.transform);
                        TracingGame.GameManager gamManager = mGamePlaceholder.GetComponent<TracingGame.GameManager>();
                        // The game manager gets the open bundle so it can load its own assets from
                        // it.
                        gamManager.SetBundleData(tracingAssetBundle);
                        gamManager.GetComponent<TracingGame.GameManager>().SetGameID(gameID);
                        gamManager.GetComponent<TracingGame.GameManager>().RegisterEndgame(NextStep);
                        gamManager.GetComponent<TracingGame.GameManager>().RegisterUpPointHandler(SetGamePointObject);
                        gamManager.GetComponent<TracingGame.GameManager>().RegisterUpFinalPointHandler(SetFinalGameScore);
                        listAssetBundle.Add(tracingAssetBundle);
                        mGamePlaceholder.gameObject.name = "GameExtraTracing";
                    }
                }
                break;
            case eGamePlatform.G_PLATFORM_EXTRA_RACING:

                AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                yield return assetBundleRequest;
                AssetBundle myLoadedAssetBundle = assetBundleRequest.assetBundle;
                // Same recovery as the tracing branch above.
                if (myLoadedAssetBundle == null)
                {
                    DeletedFile(bundleData).Forget();
                    int partId = mCurrentPartId;
                    PartResourcesStatus partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                    partResourcesStatus.statusDoneResources = false;
                    DataGameMapper dataGameMapper = new DataGameMapper();
                    dataGameMapper.StartNewData(partId, true).Forget();
                    partResourcesStatus = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == partId);
                    yield return new WaitUntil(() => (partResourcesStatus.statusDoneResources));
                    assetBundleRequest = AssetBundle.LoadFromFileAsync(bundleData);
                    yield return assetBundleRequest;
                    myLoadedAssetBundle = assetBundleRequest.assetBundle;
                }

                if (myLoadedAssetBundle != null)
                {
                    AssetBundleRequest gameLoadingRequest = myLoadedAssetBundle.LoadAssetAsync<GameObject>("GameExtra");
                    yield return gameLoadingRequest;
                    GameObject loadedGame = gameLoadingRequest.asset as GameObject;
                    if (loadedGame != null)
                    {
                        // Racing is the only loader that parents under mExtraPlaceholder instead
                        // of the parent argument.
                        mGamePlaceholder = Instantiate(loadedGame, mExtraPlaceholder.transform);
                        RacingGame.GameManager gamManager = mGamePlaceholder.GetComponent<RacingGame.GameManager>();
                        gamManager.SetBundleData(myLoadedAssetBundle);
                        gamManager.GetComponent<RacingGame.GameManager>().SetGameID(gameID);
                        // Ending the racing game ends the part rather than moving to the next
                        // step.
                        gamManager.GetComponent<RacingGame.GameManager>().RegisterEndgame(OnExtraGameDone);
                        gamManager.GetComponent<RacingGame.GameManager>().RegisterUpPointHandler(SetGamePointObject);
                        gamManager.GetComponent<RacingGame.GameManager>().RegisterUpFinalPointHandler(SetFinalGameScore);
                        listAssetBundle.Add(myLoadedAssetBundle);
                        mGamePlaceholder.name = "GameExtra";
                    }
                }
                break;
            default:
                break;
        }
    }

    protected bool IsExtraGame(eGamePlatform flatform)
    {
        // Only the racing and tracing platforms take the LoadExtraGame path in CreateListPartGame.
        switch (flatform)
        {
            case eGamePlatform.G_PLATFORM_EXTRA_RACING:
            case eGamePlatform.G_PLATFORM_EXTRA_TRACING:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Loads synchronously and returns the instantiated inactive story game, or null on any
    /// failure. The caller adds the result to listGame only when it is not null.
    /// </summary>
    protected virtual GameObject LoadStoryLvl3Game(eGamePlatform platformID, int gameID, string bundleData, Transform parent)
    {
        switch (platformID)
        {
            case eGamePlatform.G_PLATFORM_STORY_LVL3:
                {
                    // Unlike the other loaders this blocks the frame and has no re-download path;
                    // a null bundle only skips the step.
                    AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(bundleData);
                    if (myLoadedAssetBundle == null)
                    {
                        return null;
                    }
                    GameObject loadedGame = myLoadedAssetBundle.LoadAsset<GameObject>("StoryGameCtrl");
                    if (loadedGame != null)
                    {
                        GameObject storyGame = Instantiate(loadedGame, parent);
                        storyGame.SetActive(false);

                        StoryGame.StoryCtrl gameScript = storyGame.GetComponent<StoryGame.StoryCtrl>();
                        // The story game keeps the bundle to load its own content; the bundle is
                        // also tracked in listAssetBundle for unloading.
                        gameScript.AssignBundle(myLoadedAssetBundle);
                        gameScript.SetGameID(gameID);
                        gameScript.RegisterEndgame(NextStep);
                        gameScript.RegisterUpPointHandler(SetGamePointObject);
                        gameScript.RegisterUpFinalPointHandler(SetFinalGameScore);
                        // The story game gets the shared speech recognizer assigned in the
                        // Inspector.
                        gameScript.customSpeechRecognizer = customSpeechRecognizer;
                        listAssetBundle.Add(myLoadedAssetBundle);
                        storyGame.name = "StoryGameCtrl";

                        return storyGame;
                    }
                    return null;
                }
            default:
                return null;
        }
    }

    public virtual IEnumerator CreateListPartGame()
    {
        // Rebuilt first, so every step key exists in upPoint before any game can report a score.
        PrepareUpPointObj();
        // WaitForSeconds runs on scaled time, so this delay lasts only while Time.timeScale is
        // above zero.
        yield return new WaitForSeconds(0.2f);
        PartResourcesStatus currentPartResources = mCurrentPartResources;
        // Steps are built one at a time in listStepsId order; each bundle load is awaited, so
        // games enter listGame in step order.
        for (int i = 0; i < currentPartResources.listStepsId.Count; i++)
        {

            int gameID = currentPartResources.listStepsId[i];
            // The platform id is the integer before the first '.' in platform_code, so "12.3"
            // gives 12; a code without a leading integer makes int.Parse throw and stops the
            // coroutine.
            int platformId = int.Parse(APIRequest.instance.dicData[gameID.ToString()].platform_code.Split('.')[0]);
            string bundleData = GameDataPool.resources[gameID.ToString()].mBundleDataPath;

            // An empty bundle path means the step is built from a prefab in the else branch below.
            if (!string.IsNullOrEmpty(bundleData))
            {
                //------ Load Game From File Bundle  --------
                if (IsExtraGame((eGamePlatform)platformId))
                {
                    // The step id is passed as the game id, so scores from this game land under
                    // that step's key.
                    yield return StartCoroutine(LoadExtraGame((eGamePlatform)platformId, currentPartResources.listStepsId[i], bundleData, gameRoot));
                    // The racing game is not added to listGame; the default camera and canvas are
                    // switched off instead, and OnPartEnded turns them back on.
                    if (platformId == (int)eGamePlatform.G_PLATFORM_EXTRA_RACING)
                    {
                        mDefaultCamera.SetActive(false);
                        mDefaultCanvas.SetActive(false);
                    }
                    else if (mGamePlaceholder)
                    {
                        // The tracing game is kept and deactivated until NextStep reaches it.
                        listGame.Add(mGamePlaceholder);
                        mGamePlaceholder.SetActive(false);
                        mGamePlaceholder = null;
                    }
                }
                else if (platformId == (int)eGamePlatform.G_PLATFORM_STORY_LVL3)
                {
                    GameObject gameObj = LoadStoryLvl3Game((eGamePlatform)platformId, currentPartResources.listStepsId[i], bundleData, gameRoot);
                    if (gameObj != null)
                    {
                        listGame.Add(gameObj);
                    }
                }
                else if (platformId >= 200)
                {
                    // Platform ids of 200 or more are built through GameLoader from its bundle.
                    // SetupGame runs before the object is deactivated, and the bundle is not added
                    // to listAssetBundle here.
                    AssetBundle bundle = GameLoader.Instance.GetAssetBundle(bundleData);
                    var game = GameLoader.Instance.LoadGame(bundle, (eGamePlatform)platformId, gameRoot);
                    game.SetGameID(currentPartResources.listStepsId[i]);
                    game.SetAssetBundle(bundle);
                    game.RegisterEndgame(NextStep);
                    game.RegisterUpPointHandler(SetGamePointObject);
                    game.RegisterUpFinalPointHandler(SetFinalGameScore);
                    game.SetupGame();
                    game.gameObject.SetActive(false);
                    listGame.Add(game.gameObject);
                }
                else
                {
                    // Other bundle steps are plain mini games; the prefab is kept only when it
                    // carries an EduMiniGame component.
                    yield return StartCoroutine(LoadMiniGame(bundleData, gameRoot, gameID.ToString()));
                    if (mGamePlaceholder != null)
                    {
                        EduMiniGame eduMiniGame = mGamePlaceholder.GetComponent<EduMiniGame>();
                        if (eduMiniGame != null)
                        {
                            eduMiniGame.SetGameId(currentPartResources.listStepsId[i]);
                            // Sets the limit field on every bundle mini game to 600.
                            eduMiniGame.mLimitTime = 600f;
                            eduMiniGame.RegisterEndgame(NextStep);
                            eduMiniGame.RegisterUpPointHandler(SetGamePointObject);
                            eduMiniGame.RegisterUpFinalPointHandler(SetFinalGameScore);
                            // These three callbacks drive the intro panel, the round stickers and
                            // mCurrentRound for the guide buttons.
                            eduMiniGame.RegisterIntroStateCallback(StartIntroByStep);
                            eduMiniGame.RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            eduMiniGame.RegisterGetRoundCallback(GetCurrentRound);
                            eduMiniGame.mIspeakHandler?.SetSpeechPlugin(customSpeechRecognizer);
                            listGame.Add(mGamePlaceholder);
                        }
                        // Cleared even when the object was not kept, so the next step starts from
                        // an empty slot.
                        mGamePlaceholder = null;
                    }
                }

            }
            else
            {
                //------ load Game From Prefab -------
                GameObject mMiniGame = null;
                if (platformId == (int)eGamePlatform.G_PLATFORM_6)
                {
                    // Platform 6 is the only prefab loaded from Resources by name; every other
                    // prefab comes from GameType[platformId].
                    mMiniGame = Instantiate(Resources.Load<GameObject>("GameVietChuNew_Resource"), gameRoot);
                }
                else
                {
                    mMiniGame = Instantiate(GameType[platformId], gameRoot);
                }

                // Each case writes the step id into the game's own component; cases that also
                // register callbacks get the intro panel, stickers and round tracking. Platforms
                // with no case get no id.
                switch (platformId)
                {
                    case (int)eGamePlatform.G_PLATFORM_1:
                        mMiniGame.GetComponent<BindingDatasGame1>().gameID = currentPartResources.listStepsId[i];

                        // Adjust System Start
                        {
                            mMiniGame.GetComponent<BindingDatasGame1>().RegisterIntroStateCallback(StartIntroByStep);
                            mMiniGame.GetComponent<BindingDatasGame1>().RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            mMiniGame.GetComponent<BindingDatasGame1>().RegisterGetRoundCallback(GetCurrentRound);
                        }
                        // Adjust System End

                        break;
                    case (int)eGamePlatform.G_PLATFORM_2:
                        mMiniGame.GetComponent<Game_2.BindingDatasGame2>().gameID = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_4:
                        mMiniGame.GetComponent<Game_4.BindingDatasGame4>().gameID = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_3:
                        mMiniGame.GetComponent<GameKeoThaController>().gameId = currentPartResources.listStepsId[i];
                        // Adjust System Start
                        {
                            mMiniGame.GetComponent<GameKeoThaController>().RegisterIntroStateCallback(StartIntroByStep);
                            mMiniGame.GetComponent<GameKeoThaController>().RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            mMiniGame.GetComponent<GameKeoThaController>().RegisterGetRoundCallback(GetCurrentRound);
                        }
                        // Adjust System End
                        break;
                    case (int)eGamePlatform.G_PLATFORM_8:
                        // GetComponentInChildren with true also finds the controller on inactive
                        // children of the prefab.
                        mMiniGame.GetComponentInChildren<GameSpeechController>(true).gameId = currentPartResources.listStepsId[i];
                        mMiniGame.GetComponentInChildren<GameSpeechController>(true).ISpeakLoai1 = true;

                        // Adjust System Start
                        {
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterIntroStateCallback(StartIntroByStep);
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterGetRoundCallback(GetCurrentRound);
                        }
                        // Adjust System End

                        break;
                    case (int)eGamePlatform.G_PLATFORM_11:
                        mMiniGame.GetComponentInChildren<GameSpeechController>(true).gameId = currentPartResources.listStepsId[i];
                        mMiniGame.GetComponentInChildren<GameSpeechController>(true).ISpeakLoai1 = false;

                        // Adjust System Start
                        {
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterIntroStateCallback(StartIntroByStep);
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            mMiniGame.GetComponentInChildren<GameSpeechController>(true).RegisterGetRoundCallback(GetCurrentRound);
                        }
                        // Adjust System End
                        break;
                    case (int)eGamePlatform.G_PLATFORM_7:
                        mMiniGame.GetComponent<VideoGame>().gameId = currentPartResources.listStepsId[i];

                        // Adjust System Start
                        {
                            mMiniGame.GetComponent<VideoGame>().RegisterIntroStateCallback(StartIntroByStep);
                        }
                        // Adjust System End
                        break;
                    case (int)eGamePlatform.G_PLATFORM_6:
                        mMiniGame.GetComponent<NumberController>().gameId = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_13:
                        mMiniGame.GetComponent<Game2NewController>().gameId = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_12:
                        mMiniGame.GetComponent<BindingDatasGame12>().gameID = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_14:
                        mMiniGame.GetComponent<GameFlashCardManager>().gameID = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_15:
                        mMiniGame.GetComponent<GameThuyetTrinhManager>().gameID = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_16:
                        mMiniGame.GetComponent<VideoGame>().gameId = currentPartResources.listStepsId[i];
                        break;
                    case (int)eGamePlatform.G_PLATFORM_18:
                        mMiniGame.GetComponent<GameFlashCardStoryController>().gameID = currentPartResources.listStepsId[i];

                        // Adjust System Start
                        {
                            mMiniGame.GetComponent<GameFlashCardStoryController>().RegisterIntroStateCallback(StartIntroByStep);
                            mMiniGame.GetComponent<GameFlashCardStoryController>().RegisterNextRoundCallback(ShowStickerByStepAndRound);
                            mMiniGame.GetComponent<GameFlashCardStoryController>().RegisterGetRoundCallback(GetCurrentRound);
                        }
                        // Adjust System End
                        break;

                    default:
                        break;
                }

                // Prefab games are added whether or not a case matched, and they are not
                // deactivated here.
                listGame.Add(mMiniGame);
            }
        }

        videoTexture.DiscardContents();
        videoTexture.Release();
        // The loading panel is told that loading has finished before the first game is shown.
        loadingPanelController.OnListGameLoadingDone();
        if (listGame.Count > 0)
        {
            // Adjust System Start
            {
                // Only the first step is switched on here; later steps are switched on by
                // NextStep.
                listGame[0]?.SetActive(true);
                EduMiniGame eMinigame = listGame[0].GetComponent<EduMiniGame>();
                if (eMinigame)
                {
                    // The EduMiniGame intro starts 0.1 seconds after the object is activated, the
                    // same delay WaitToIntroMiniGame uses.
                    yield return new WaitForSeconds(0.1f);
                    eMinigame.StartIntro();
                }
            }
            // Adjust System End
        }
        else
        {
            yield return null;
        }
        // The loading panel and its controller are destroyed and the field is nulled, so nothing
        // later reaches the destroyed component.
        loadingPanelController.panelLoading.gameObject.SetActive(false);
        Destroy(loadingPanelController.panelLoading.gameObject);
        Destroy(loadingPanelController);
        PopupManager.HideAll();
        loadingPanelController = null;
        // The pause button only becomes usable once every game exists.
        buttonPause.SetActive(true);
        MaterialUpdater materialUpdater = new MaterialUpdater();
        StartCoroutine(materialUpdater.UpdateDeprecatedMaterials());
        //material updater

        ChangeShaderTypeOnSpineAnim();
    }

    protected virtual void ChangeShaderTypeOnSpineAnim()
    {
        // Every Spine/Skeleton shader under gameRoot is swapped for Sprites/Default. Setting it on
        // sharedMaterial changes that material for every renderer that shares it.
        Shader mSpriteShader = Shader.Find("Sprites/Default");

        var mMeshRenders = gameRoot.GetComponentsInChildren<MeshRenderer>(true);
        if (mMeshRenders != null && mMeshRenders.Length > 0)
        {
            // The try wraps the whole loop, so the first exception skips the remaining renderers.
            try
            {
                foreach (var meshRenderer in mMeshRenders)
                {
                    if (meshRenderer.sharedMaterial != null && meshRenderer.sharedMaterial.shader != null
                        && ("Spine/Skeleton").Equals(meshRenderer.sharedMaterial.shader.name))
                    {
                        meshRenderer.sharedMaterial.shader = mSpriteShader;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        // ----------Change Shader Type  for upPoint Effect prefab ---------
        var attachObjects = gameRoot.GetComponentsInChildren<ParticleSystem>(true);
        if (attachObjects != null && attachObjects.Length > 0)
        {
            try
            {
                foreach (ParticleSystem ps in attachObjects)
                {
                    // Matches star explosion particle systems by name, ignoring case, and only
                    // those with child objects.
                    if (ps.gameObject.name.ToLower().Contains("starexplosion") && ps.transform.childCount > 0)
                    {
                         ps.GetComponent<ParticleSystemRenderer>().sharedMaterial = newMat2;
                        // Burst is a struct, so the edited copy must be written back with
                        // SetBurst. A system with no burst at index 0 throws, and the catch then
                        // ends the loop.
                        ParticleSystem.Burst emission = ps.emission.GetBurst(0);
                        emission.count = 5;
                        ps.emission.SetBurst(0, emission);
                    }

                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    private void PrepareUpPointObj()
    {
        // A new UpPoint per build, so scores from an earlier run of this part are dropped.
        APIRequest.instance.upPoint = new UpPoint();
        APIRequest.instance.upPoint.steps = new Dictionary<string, StepInfo>();
        for (int i = 0; i < mCurrentPartResources.listStepsId.Count; i++)
        {
            StepInfo stepInfo = new StepInfo();
            int mPlatformCode = int.Parse(APIRequest.instance.dicData[mCurrentPartResources.listStepsId[i].ToString()].platform_code.Split('.')[0]);
            // Some platforms start with a preset step score, 100 or 1; all others keep the
            // StepInfo default, until SetFinalGameScore overwrites it.
            switch (mPlatformCode)
            {
                case (int)eGamePlatform.G_PLATFORM_7:
                    stepInfo.point = 100;
                    break;
                case (int)eGamePlatform.G_PLATFORM_14:
                    stepInfo.point = 100;
                    break;
                case (int)eGamePlatform.G_PLATFORM_15:
                case (int)eGamePlatform.G_PLATFORM_18:
                    stepInfo.point = 100;
                    break;
                case (int)eGamePlatform.G_PLATFORM_16:
                    stepInfo.point = 1;
                    break;
                default:
                    break;
            }

            // A repeated step id keeps its first StepInfo, and ids [5, 5] yield one key "5", but
            // every pass below still replaces its result dictionary with an empty one.
            if (!APIRequest.instance.upPoint.steps.ContainsKey(mCurrentPartResources.listStepsId[i].ToString()))
            {
                APIRequest.instance.upPoint.steps.Add(mCurrentPartResources.listStepsId[i].ToString(), stepInfo);
            }
            APIRequest.instance.upPoint.steps[mCurrentPartResources.listStepsId[i].ToString()].result = new Dictionary<string, InfoPerRound>();
        }
    }

    #region Force Up Point After Game Ended
    public virtual void SetGamePointObject(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut)
    {
        // Stores turn content and score under the step and turn keys, so game 42, turn 3 writes
        // steps["42"].result["3"]. A repeated turn replaces the earlier entry, and time, typeGame
        // and rateTimeOut are not stored. A gameId missing from steps throws KeyNotFoundException.
        if (APIRequest.instance.upPoint.steps[gameId.ToString()].result.ContainsKey(turn.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result[turn.ToString()] = CreateInfoPerRound(turnContent, score);
        }
        else
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()].result.Add(turn.ToString(), CreateInfoPerRound(turnContent, score));

        }
    }

    public virtual void SetFinalGameScore(int gameId, int finalScore, int time, string typeGame, string rateTimeOut)
    {
        // Overwrites any preset point from PrepareUpPointObj with the game's final score.
        APIRequest.instance.upPoint.steps[gameId.ToString()].point = finalScore;
    }

    private InfoPerRound CreateInfoPerRound(string contentString, int point)
    {
        return new InfoPerRound()
        {
            content = contentString,
            point = point,
        };
    }

    // Adjust System Start
    private void StartIntroByStep(int stepId)
    {
        // The intro is shown only when the step has intro audio; the game is paused first, and
        // DoActionAfterIntroEnd resumes it.
        if (mIntroStep != null)
        {
            if (APIRequest.instance.IsExistsStepAudioVnInPart(stepId))
            {
                OnApplicationPause(true);
                mIntroStep.Init(stepId);
            }
        }
    }

    private void ShowStickerByStepAndRound(int stepId, int round)
    {
        if (mRoundSticker)
        {
            // Subtitles are reset on every round change, whether or not a sticker appears.
            ResetSub();
            // A sticker appears only when one exists for this step and round and it has not
            // appeared yet in this scene.
            if (APIRequest.instance.IsExistsStickerInStepAndRound(stepId, round) && !IsStickerDisplayed(stepId, round))
            {
                mShowStickerList.Add(new StickerRoundDisplay() { stepId = stepId, roundId = round });
                // Audio is paused globally as well as through OnApplicationPause while the sticker
                // shows.
                AudioListener.pause = true;
                OnApplicationPause(true);
                mRoundSticker.Init(stepId, round);
            }
        }else 
        {
            ResetSub();
            Debug.LogError("null Round Sticker");   
        }
    }
    private bool IsStickerDisplayed(int stepId, int round)
    {
        if (mShowStickerList != null && mShowStickerList.Count > 0)
        {
            // Matches on both step and round, so each pair counts on its own.
            if (mShowStickerList.Exists(x => x.stepId == stepId && x.roundId == round))
            {
                return true;
            }
        }
        return false;
    }
    private void GetCurrentRound(int stepId, int round)
    {
        // Stores the round the game reports; it returns nothing.
        mCurrentRound = round;
    }

    private bool IsUpPointExtraGames()
    {
        int currentStepId = GetCurrentStepId();
        // True only for platforms 14, 15 and 16 of the current step; an unknown step id gives
        // false. The quit paths then move to the next step instead of going home.
        if (APIRequest.instance.dicData.ContainsKey(currentStepId.ToString()))
        {
            int platformId = int.Parse(APIRequest.instance.dicData[currentStepId.ToString()].platform_code.Split('.')[0]);
            switch (platformId)
            {
                case (int)eGamePlatform.G_PLATFORM_14:
                case (int)eGamePlatform.G_PLATFORM_15:
                case (int)eGamePlatform.G_PLATFORM_16:
                    return true;
                default:
                    return false;
            }
        }

        return false;
    }
    private int GetCurrentStepId()
    {
        int gameId = 0;
        PartResourcesStatus partResources = mCurrentPartResources;
        // Returns listStepsId[serialStep] when in range and 0 otherwise; with 3 steps and
        // serialStep 3 the result is 0.
        if (partResources.listStepsId.Count > 0 && serialStep >= 0 && serialStep <= (partResources.listStepsId.Count - 1))
        {
            gameId = partResources.listStepsId[serialStep];
        }
        return gameId;
    }
    // Adjust System End

    #endregion

    public virtual void OnClickSkipVideoButton()
    {
        // NextStep ignores its argument and always advances serialStep by one.
        int mCurrentStepId = GetCurrentStepId();

        NextStep(mCurrentStepId);
    }

    public virtual void NextStep(int idGame)
    {
        // Blocked while the quit panel is open, so a game ending behind the panel does not advance
        // the step.
        if (GameObject.FindGameObjectWithTag("PanelQuit"))
        {
            return;
        }

        serialStep++;

        // Example: with 3 games and serialStep going from 1 to 2, index 2 is switched on and 0 and
        // 1 off. Going from 2 to 3, the first pass switches off index 0, ends the part and
        // returns. With an empty listGame the loop never runs and the part does not end here.
        for (int i = 0; i < listGame.Count; i++)
        {
            if (serialStep < listGame.Count)
            {
                if (i == serialStep)
                {
                    listGame[i].SetActive(true);
                    // Adjust System Start
                    {
                        ResetSub();
                        // Each new step clears subtitles and gets its intro after the same short
                        // delay as the first step.
                        StartCoroutine(WaitToIntroMiniGame( listGame[i] ));
                    }
                    // Adjust System End
                    if (listGame[i].CompareTag("Video"))
                    {
                        buttonPause.SetActive(false);
                    }
                    else
                    {
                        buttonPause.SetActive(true);
                    }
                }
                else
                {
                    listGame[i].SetActive(false);
                }
            }
            else
            {
                listGame[i].SetActive(false);
                OnPartEnded();
                return;
            }
        }
    }
    IEnumerator WaitToIntroMiniGame ( GameObject mMiniGame )
    {
        // Only EduMiniGame steps have an intro; the 0.1 second wait runs on scaled time.
        EduMiniGame eMinigame = mMiniGame.GetComponent<EduMiniGame>();
        if (eMinigame)
        {
            yield return new WaitForSeconds(0.1f);
            eMinigame.StartIntro();
        }
    }
    // Adjust System Start
    private void ContinueAStep()
    {
        // Resumes the current step after the intro or sticker panel closes.
        OnContinueAction();
    }

    private void DoActionAfterIntroEnd(int currentStepId)
    {
        ContinueAStep();
        // mIntroStep is non-null here, because Start registers this callback only when the panel
        // is assigned.
        mIntroStep.ResetPanel();
    }

    private void DoActionAfterShowRoundSticker(int currentStepId)
    {
        ContinueAStep();
        // The sticker panel is reset after the game has resumed.
        mRoundSticker?.ResetPanel();
    }
    // Adjust System End

    public void OnPartEnded()
    {
        // Turns back on the camera and canvas that a racing extra game switched off, before the
        // scene changes.
        mDefaultCamera.SetActive(true);
        mDefaultCanvas.SetActive(true);
        GoToPartRatingScene();
    }

    private void GoToPartRatingScene()
    {
        // Uploads the part's scores without awaiting, then loads the next scene.
        IntroGamesController.UpPointByPart().Forget();

        DataManager.Instance.jalnenixKeyBool.isFromSceneGame = true;

        // The part rating scene is loaded only for the final part; other parts return home.
        if (DataManager.Instance.jalnenixKeyBool.isPartFinal)
        {
            DEFINESchool.LoadScene( Define.SCENE_PART_RATING);
        }
        else
        {
            DEFINESchool.LoadScene( DEFINESchool.SCENE_HOME);
        }
    }

    public void OnExtraGameDone(int gameid)
    {
        // An extra game ends the whole part, even when later steps exist.
        OnPartEnded();
    }
    public virtual void OnClickQuitGame()
    {
        // For steps on platforms 14, 15 and 16, quitting moves to the next step; for all others it
        // returns home.
        if (IsUpPointExtraGames())
        {
            int mCurrentStepId = GetCurrentStepId();
            NextStep(mCurrentStepId);
        }
        else
        {
            DEFINESchool.LoadScene( DEFINESchool.SCENE_HOME);
        }
    }
    public virtual void PlayCurrentVideo()
    {
        // serialStep can equal listGame.Count after the last step, and indexing listGame there
        // throws, so these video helpers check this bound as the pause path does.
        if (listGame != null && serialStep < listGame.Count)
        {
            if (listGame[serialStep].CompareTag("Video"))
            {
                if (listGame[serialStep].activeSelf)
                {
                    listGame[serialStep].GetComponent<VideoGame>()?.PlayVideo();
                }
            }
        }
    }
    protected virtual void PauseCurrentVideo()
    {
        if (listGame != null && serialStep < listGame.Count)
        {
            if (listGame[serialStep].CompareTag("Video"))
            {
                if (listGame[serialStep].activeSelf)
                {
                    listGame[serialStep].GetComponent<VideoGame>()?.PauseVideo();
                }
            }
        }
    }
    /// <summary>
    /// Unity also calls this when the application pauses or resumes, besides the direct calls in
    /// this class. Pausing sets timeScale to 0 and pauses the current game. Unpausing does not
    /// resume the game itself; OnContinueAction does that through OnStepResume.
    /// </summary>
    protected void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Time.timeScale = 0;
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnPause);
            }
            PauseCurrentVideo();
            SoundManager.instance.PauseFxAndMusic();
            // After the last step serialStep equals listGame.Count, so there is no current game to
            // pause.
            if (serialStep < listGame.Count)
            {
                MiniGameFrameWork.EduMiniGame currentMiniGame = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
                if (currentMiniGame)
                {
                    currentMiniGame.OnPauseGame();
                }

                StoryGame.StoryCtrl currentStoryGame = listGame[serialStep].GetComponent<StoryGame.StoryCtrl>();
                if (currentStoryGame)
                {
                    currentStoryGame.OnPauseGame();
                }
            }
        }
        else
        {
            Time.timeScale = 1;
            if (EventDispatcher.Instance)
            {
                this.PostEvent(EventID.OnUnPause);
            }
            PlayCurrentVideo();
            SoundManager.instance.PlayFxAndMusic();
        }
    }
    public virtual void OnStepResume()
    {
        // Resumes whichever of the two game types the current step holds.
        if (serialStep < listGame.Count)
        {
            MiniGameFrameWork.EduMiniGame currentMiniGame = listGame[serialStep].GetComponent<MiniGameFrameWork.EduMiniGame>();
            if (currentMiniGame)
            {
                currentMiniGame.OnResumeGame();
            }

            StoryGame.StoryCtrl currentStoryGame = listGame[serialStep].GetComponent<StoryGame.StoryCtrl>();
            if (currentStoryGame)
            {
                currentStoryGame.OnResumeGame();
            }
        }
    }

    protected virtual void CheckAndCreatePanelQuit(Action<bool> action)
    {
        // Does nothing while the part rating scene is loaded. The panel is found by its
        // "PanelQuit" tag, so the prefab must carry that tag.
        if (!SceneManager.GetSceneByName(Define.SCENE_PART_RATING).isLoaded)
        {
            GameObject mPanelQuit = GameObject.FindGameObjectWithTag("PanelQuit");
            if (mPanelQuit == null)
            {
                // The action runs before the panel is created or destroyed, so the game pauses
                // first and resumes before the panel is gone.
                action(true);
                mPanelQuit = Instantiate(panelQuitPrefab, canvas_2);
                // overrideSorting lets the panel's own sorting order place it over the game
                // canvases.
                mPanelQuit.GetComponent<Canvas>().overrideSorting = true;
            }
            else
            {
                action(false);
                Destroy(mPanelQuit);
            }
        }
    }

    private void OnApplicationQuit()
    {
        // Cancels the mapper's downloads when the application quits.
        DataGameMapper.UseCancellationTokenSource();
    }

    private void OnDestroy()
    {
        // Clears the shared download status, unloads bundles and cancels downloads.
        // listAssetBundle is nulled only after UnloadAllBundle has read it.
        LessonAndPartIdentity.statusDownloadStep.Clear();
        UnloadAllBundle();
        DataGameMapper.UseCancellationTokenSource();
        listCharacter = null;
        listAssetBundle = null;
    }
    #region Bundle Unload
    protected virtual void UnloadAllBundle()
    {
        ShowLoading(true);
        // Games are scaled to zero, which hides them, only when bundles are tracked; their bundles
        // are then unloaded with their loaded assets.
        if (listAssetBundle.Count > 0)
        {
            foreach (GameObject game in listGame)
            {
                game.transform.localScale = Vector3.zero;
            }
            for (int i = 0; i < listAssetBundle.Count; i++)
            {
                if (listAssetBundle[i] != null)
                {
                    listAssetBundle[i].Unload(true);
                    // Unloaded entries are nulled, so a later call such as the one in OnDestroy
                    // after OnUserQuitPart skips them.
                    listAssetBundle[i] = null;
                }

            }

        }
    }
    public void OnUserQuitPart()
    {
        UnloadAllBundle();
    }
    #endregion

    public virtual void OnContinueAction()
    {
        // Order matters: sound resumes, the video plays again, time runs, and then the current
        // game's own resume handler runs.
        SoundManager.instance.StopfxSource();
        SoundManager.instance.PlayFxAndMusic();
        PlayCurrentVideo();
        Time.timeScale = 1;
        OnStepResume();
    }

    public void OnRestartAction()
    {
        //Stop Sound
        SoundManager.instance.StopfxSource();
        // Clears Unity's asset bundle cache before the game scene reloads.
        Caching.ClearCache();
        Time.timeScale = 1;
        DEFINESchool.LoadScene( DEFINESchool.SCENE_GAME);
    }

    public virtual void OnQuitAction()
    {
        SoundManager.instance.StopfxSource();
        Caching.ClearCache();
        // StartCoroutine runs DelayTime up to its wait at once, so time scale and audio are
        // restored before the lines below; OnClickQuitGame follows 0.1 seconds later.
        StartCoroutine(DelayTime());
        // The state is set before the delayed quit decides between the next step and going home.
        // The bundles are unloaded only when it goes home, as the next step still needs them.
        DataManager.Instance.jalnenixState.stateGame = STATE_GAME.QUIT;
        if (!IsUpPointExtraGames())
        {
            OnUserQuitPart();
        }
        FullScreen.instance.ShowPortraid();
    }

    private IEnumerator DelayTime()
    {
        // timeScale is reset before the wait, since WaitForSeconds uses scaled time and would
        // never finish at 0.
        Time.timeScale = 1;
        AudioListener.volume = 1;
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
        yield return new WaitForSeconds(.1f);
        OnClickQuitGame();
    }

    public void OnSkipAction()
    {
        SoundManager.instance.StopfxSource();
        SoundManager.instance.PlayFxAndMusic();
        // Set before the delay starts, for the same reason as in DelayTime.
        Time.timeScale = 1;
        StartCoroutine(DelayTimeToSkip());
    }

    private IEnumerator DelayTimeToSkip()
    {
        AudioListener.volume = 1;
        SoundManager.instance.PauseIsPlayMusicBackGround(false);
        yield return new WaitForSeconds(.1f);
        // Skips with the same NextStep call the skip video button makes.
        OnClickSkipVideoButton();
    }

    #region Adjust System Pannel Guid
    public void PlayAudioVNGuide()
    {
        int stepId = GetCurrentStepId();
        // Asks for the round after the last reported one; a reported round 0 plays round 1.
        int roundId = mCurrentRound + 1;

        if (APIRequest.instance.IsExistsStepAndRound(stepId, roundId))
        {
            PlayGuideAudio(APIRequest.instance.GetRoundAudioVnURL(stepId, roundId)).Forget();
        }
    }

    public void OpenGameSub()
    {
        int stepId = GetCurrentStepId();
        int roundId = mCurrentRound + 1;
        if (APIRequest.instance.IsExistsStepAndRound(stepId, roundId))
        {
            string _en = APIRequest.instance.getRoundSubEn(stepId, roundId);
            string _vi = APIRequest.instance.getRoundSubVn(stepId, roundId);
            // Each call toggles subtitles for the current step and round; when that pair does not
            // exist they are forced off.
            _isShowSub = !_isShowSub;
            if (_isShowSub)
            {
                _gameSubSchool.InitData(_en, _vi);
                _gameSubSchool.gameObject.SetActive(true);
            }
            else
            {
                _gameSubSchool.InitData(string.Empty, string.Empty);
                _gameSubSchool.gameObject.SetActive(false);
            }
        }
        else
        {
            ResetSub();
        }
    }
    public void ResetSub()
    {
        _isShowSub = false;
        // Also called at every round change and every new step, so subtitles never carry over.
        _gameSubSchool.InitData(string.Empty, string.Empty);
        _gameSubSchool.gameObject.SetActive(false);
    }

    public void PlaybackQuestion()
    {
           int stepId = GetCurrentStepId();
        int roundId = mCurrentRound + 1;

        // The same step and round rule as PlayAudioVNGuide, using the English audio URL.
        if (APIRequest.instance.IsExistsStepAndRound(stepId, roundId))
        {
            PlayGuideAudio(APIRequest.instance.GetRoundAudioEnURL(stepId, roundId)).Forget();

        }
    }

    private async UniTaskVoid PlayGuideAudio(string mUrl)
    {
        // Nothing plays when no voice source is assigned; when the download yields no clip,
        // mDefaultClip plays instead.
        if (mVoiceSource)
        {
            AudioClip mAudioClip = await IntroGamesController.GetAudioClip(mUrl);
            if (mAudioClip)
            {
                mVoiceSource.clip = mAudioClip;
                mVoiceSource.Play();
            }
            else
            {
                mVoiceSource.clip = mDefaultClip;
                mVoiceSource.Play();
            }
        }
    }

    public RectTransform GuideVNBtnTransform()
    {
        // Returns null when the guide button is not assigned.
        return mGuideVnButton ? mGuideVnButton.GetComponent<RectTransform>() : null;
    }
    #endregion

}
