/*
 * Plays the first clip stored under "video" for this gameId in GameDataPool on a player built from
 * a prefab, and drives its controls: slider, time labels, play and loop icons, and a panel that
 * hides itself. Awake builds the player and reads buttons from the parent
 * StatusManagerWhilePlayingGame. Start fires the intro callback and runs InitVideo, which prepares
 * the clip with a timeout and then either starts playback or skips the step. Once isVideoReady is
 * set, Update refreshes the controls and looks for a stalled clock. The first stall replaces the
 * player, and OnVideoPrepared resumes it further ahead. When a non-looping clip ends, the step is
 * scored and the manager advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoGame : MonoBehaviour {
	public GameObject playerPrefab;
	public Transform videoRoot;
	private VideoPlayer vp;
	/// <summary>
	/// Used as a string key into GameDataPool.resources and as the step id for NextStep and the
	/// intro callback. InitVideo reads it after a 0.1 s wait, so it must be assigned by then.
	/// </summary>
	[HideInInspector]
	public int gameId;
	private StatusManagerWhilePlayingGame gameManager;
	private float time;
	private bool isControlsShown;

	private GameObject btnPause;
	private GameObject btnBack;

	public Slider slider;
	public Image imgPlay;
	public Image imgLoop;
	public Sprite sprPlay;
	public Sprite sprPause;
	public GameObject panelPlayer;
	public Text txtTime;
	public Text txtTimeMove;
	private bool isLoop;
	/// <summary>
	/// Counts the seconds the controls have been visible. ShowOrHideUIVideo hides them at 3, and
	/// every control action sets it back to 0.
	/// </summary>
	private float timeHide;
	/// <summary>
	/// Whole-second clip length, captured once preparation succeeds. NTime, Seek and GetTimeStr
	/// depend on it, and it stays 0 if preparation times out.
	/// </summary>
	private ulong video_duration;
    #region CALLBACK
    public delegate void IntroStateCallback(int mStepId);
    private VideoGame.IntroStateCallback mIntroStateCallback;
    #endregion

    #region VIDEO STUCK RELOAD
    /// <summary>
    /// Gates all of Update. It is set by PlayVideoAndGame and by OnVideoPrepared, and cleared while
    /// a replacement player is being prepared.
    /// </summary>
    private bool isVideoReady;
    private bool mIsTryingReloadVid;
    private float mTimer;
    private double mTimeToCheckVideo = 3;// check the stuck of video every 3s
    private double mPreviousVidTime;
    private bool mIsVideoStuck;
    private DateTime mTimeVideoStuck;
    private double mCurrentVideoTime;
    /// <summary>
    /// Incremented when a reload starts and never reset in this class, so each instance rebuilds
    /// its player at most once.
    /// </summary>
    private int mNumOfTryReloadWhilePlaying;
    /// <summary>
    /// Keeps the stalled player's object alive until its replacement has prepared.
    /// </summary>
    private GameObject oldLiveClassObj;
    private Coroutine reloadCoroutine;
    private Coroutine checkPlaybackCoroutine;
    #endregion

    private void Awake()
    {
        // The parent manager must exist, because its pause and back buttons are read right away
        // and a missing parent makes those reads throw.
        gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        time = 3;
        // The prefab must carry a VideoPlayer and a RawImage, and its first child needs a Text,
        // since later code reads all three from the player.
        GameObject player = Instantiate(playerPrefab, videoRoot);
        vp = player.GetComponent<VideoPlayer>();
        btnPause = gameManager.buttonPause;
        btnBack = gameManager.btnBack;
    }

	private void Start () {
        // The callback fires before any video work, so RegisterIntroStateCallback has to be called
        // before Start for it to be heard.
        DeliverStartIntroState();
        StartCoroutine(InitVideo());
    }

    IEnumerator InitVideo()
    {
        yield return new WaitForSeconds(0.1f);
        //kiem tra trong events co video hay ko
        if (GameDataPool.resources[gameId+""].allVideo.Any(x => x.Key.Equals("video")))
        {
            // A resource without a "video" key leaves the component idle, because isVideoReady is
            // never set.
            vp.url = GameDataPool.resources[gameId + ""].allVideo["video"][0].url_Video;

            var timeoutPrepare = Time.realtimeSinceStartup;
            vp.Prepare();

            // Waits at most about 5 seconds of real time, so a slow or failing URL still falls
            // through to PlayVideoWhenPrepared.
            yield return new WaitUntil(() =>vp.isPrepared || (Time.realtimeSinceStartup - timeoutPrepare) > 5);

            PlayVideoWhenPrepared();

        }
    }
    private void PlayVideoWhenPrepared()
    {
        if (vp.isPrepared)
        {
            vp.transform.GetChild(0).GetComponent<Text>().text = vp.length + "";
            // Duration truncates frameCount / frameRate, so 1500 frames at 25 fps gives 60. This
            // must happen before PlayVideoAndGame, because GetTimeStr reads the stored field.
            video_duration = Duration;
            StartCoroutine(PlayVideoAndGame());
        }
        else
        {
            // If the clip is still unprepared after the timeout, the step is skipped.
            if (gameManager)
            {
                gameManager.NextStep(gameId);
            }
        }
    }

    private void OnDisable()
    {
        mIntroStateCallback = null;
    }


    IEnumerator ShowSkipButton()
    {
        if (DataManager.Instance.jalnenixKeyInt.timeEnableSkipVideo > 0)
        {
            yield return new WaitForSeconds(DataManager.Instance.jalnenixKeyInt.timeEnableSkipVideo);
            gameManager.ShowSkipVideoButton();
        }
    }

    IEnumerator PlayVideoAndGame()
    {
        btnBack.transform.GetChild(0).gameObject.SetActive(false);
        panelPlayer.SetActive(true);
        imgPlay.gameObject.SetActive(true);
        imgPlay.sprite = sprPause;
        isControlsShown = false;
        //truyen doi tuong time
        txtTime.text = GetTimeStr(Duration);
        vp.Play();

        //set bien video ready
        isVideoReady = true;
        vp.GetComponent<RawImage>().enabled = true;
        // Subscribed here for the first player only. DetectVideoStuck subscribes the replacement
        // player itself.
        vp.loopPointReached += OnMovieFinished;
        yield return null;
    }

    void Update()
    {
        if (isVideoReady)
        {
            ShowOrHideUIVideo();
            if (!mIsTryingReloadVid)
            {
                // mTimer advances only while no reload is running, and the check happens every
                // mTimeToCheckVideo seconds while playing. For example, vp.time 2.9 at the 3 s
                // check is stored, and the same 2.9 at the 6 s check counts as a stall.
                mTimer += Time.deltaTime;
                if (mTimer >= mTimeToCheckVideo && IsPlaying)
                {
                    mTimer = 0;
                    if (vp.time == mPreviousVidTime)
                    {
                        // Only the first stall starts a check. Once one reload has been tried,
                        // later stalls are ignored.
                        if (!mIsVideoStuck && mNumOfTryReloadWhilePlaying == 0)
                        {
                            // The stall position and wall-clock time are kept so that
                            // OnVideoPrepared can work out where to resume.
                            mTimeVideoStuck = DateTime.Now;
                            mCurrentVideoTime = vp.time;
                            mIsVideoStuck = true;
                            reloadCoroutine = StartCoroutine(CheckVideoStuckAndShowPopup());

                        }
                    }
                    else
                    {
                        mPreviousVidTime = vp.time;
                    }
                }

            }

        }
    }

    IEnumerator CheckVideoStuckAndShowPopup()
    {
        yield return new WaitForEndOfFrame();
        // Tests again after the current frame. If the time moved in between, the stall flag is
        // cleared so that Update can raise it again.
        if (vp.time == mPreviousVidTime && mIsVideoStuck)
        {
            OnVideoStucked();
        }
        else if (reloadCoroutine != null)
        {
            mIsVideoStuck = false;
            Debug.LogError("reload");
            StopCoroutine(reloadCoroutine);
        }
    }

    private void OnVideoStucked()
    {
        if (mNumOfTryReloadWhilePlaying > 0)
        {
            return;
        }

        mNumOfTryReloadWhilePlaying++;
        StartCoroutine(DetectVideoStuck());
    }


    IEnumerator DetectVideoStuck()
    {
        // Pauses Update's stall timer and UI refresh until OnVideoPrepared swaps the players.
        mIsTryingReloadVid = true;
        // release old liveclass
        oldLiveClassObj = vp.gameObject;
        //restart liveclass
        isVideoReady = false;
        // Reset so that the new player's first check stores a fresh time instead of comparing it
        // with the stalled value.
        mPreviousVidTime = 0;
        GameObject player = Instantiate(playerPrefab, videoRoot);
        vp = player.GetComponent<VideoPlayer>();
        vp.url = GameDataPool.resources[gameId + ""].allVideo["video"][0].url_Video;
        vp.Prepare();
        vp.loopPointReached += OnMovieFinished;
        // Playback of the new player resumes from this handler, not from this coroutine.
        vp.prepareCompleted += OnVideoPrepared;


        yield return new WaitForSeconds(5);
    }

    private void OnVideoPrepared(VideoPlayer source)
    {
        // The old player is destroyed only once the replacement is prepared. Unused assets are
        // then unloaded and the cache is cleared.
        Destroy(oldLiveClassObj);
        Resources.UnloadUnusedAssets();
        Caching.ClearCache();
        isVideoReady = true;
        vp.GetComponent<RawImage>().enabled = true;

        var timeInternal = (DateTime.Now - mTimeVideoStuck).TotalSeconds;
        // Jumps past the stall point by the wall time lost plus one second. A stall at 40.0 s with
        // the new player prepared 6.5 s later resumes at 47.5 s.
        var resumeTime = (mCurrentVideoTime + timeInternal) + 1;

        vp.time = resumeTime;
        vp.Play();
        mIsVideoStuck = false;
        mIsTryingReloadVid = false;
        checkPlaybackCoroutine = StartCoroutine(DetectVideoPlayback(resumeTime));
    }

    IEnumerator DetectVideoPlayback(double continueTime = 0)
    {
        yield return new WaitForSeconds(1f);
        // One second after the seek, a player that is still short of the target is treated as
        // failing and the step advances. For example, a player at 10 s when 47.5 s was requested.
        // A continueTime of 0 never triggers this.
        if(checkPlaybackCoroutine!=null && continueTime > 0 && vp.isPlaying && vp.time < continueTime)
        {
            gameManager?.NextStep(gameId);
        }
    }

    void ShowOrHideUIVideo()
    {
        // isControlsShown means the controls are visible. They auto-hide 3 seconds after being shown.
        if (isControlsShown)
        {
            timeHide += Time.deltaTime;
            if (timeHide >= 3)
            {
                // The timed hide only changes visibility and syncs the play icon. It does not
                // pause or resume playback.
                panelPlayer.SetActive(false);
                btnPause.SetActive(false);
                if(gameManager.buttonPanelSkip != null)
                {
                    gameManager.buttonPanelSkip.SetActive(false);
                }
                
                if (IsPlaying)
                {
                    imgPlay.sprite = sprPause;
                }
                else
                {
                    imgPlay.sprite = sprPlay;
                }
                timeHide = 0;
                isControlsShown = false;
            }

        }
        if (!IsPrepared) return;
        // NTime divides by video_duration, so the slider is left alone while that value is 0.
        if (video_duration != 0)
        {
            slider.value = NTime;
        }

        txtTimeMove.text = GetTimeMoveStr(VideoTime);  
    }

    private void OnMovieFinished(VideoPlayer player)
    {
        // A looping clip raises this at each loop point and plays on.
        if (player.isLooping)
        {
            return;
        }
        // The render texture is released and the full score recorded before NextStep, so the
        // step's points exist when the manager moves on.
        vp.Stop();
        gameManager.HideSkipVideoButton();
        vp.targetTexture.DiscardContents();
        vp.targetTexture.Release();
        PrepareUpPointObjectWhenFinishVideo();
        gameManager.NextStep(gameId);
    }

    private void PrepareUpPointObjectWhenFinishVideo()
    {
        StepInfo stepInfo = new StepInfo();
        stepInfo.point = 100f;

        // Inserts or overwrites the entry keyed by gameId's string with 100 points, so a step
        // finished twice still has one entry.
        if (APIRequest.instance.upPoint.steps.ContainsKey(gameId.ToString()))
        {
            APIRequest.instance.upPoint.steps[gameId.ToString()] = stepInfo;
        }
        else
        {
            APIRequest.instance.upPoint.steps.Add(gameId.ToString(), stepInfo);
        }
    }

    public void NextStep()
    {
        gameManager.NextStep(gameId);
    }

    public void Repeat()
    {
        vp.Play();
    }

    public bool IsPlaying
    {
        get { return vp.isPlaying; }
    }


    public bool IsPrepared
    {
        get { return vp.isPrepared; }
    }
    public double VideoTime
    {
        get
        {
            return vp.time;
        }
    }
    public ulong Duration
    {
        get
        {
            return (ulong)((float)vp.frameCount / vp.frameRate);
        }
    }
    public float NTime
    {
        get
        {
            // Position as a fraction of the stored length, so 30 s into a 60 s clip gives 0.5.
            return (float)VideoTime / (float)video_duration;
        }
    }

    string GetTimeMoveStr(double time)
    {
        // Formats seconds as mm:ss, so 75.4 becomes "01:15". Minutes of 100 or more print with
        // three digits.
        int minute = (int)(time / 60);
        int second = (int)(time % 60);
        string strMinute = (minute < 10 ? "0" + minute.ToString() : minute.ToString());
        string strSecond = (second < 10 ? "0" + second.ToString() : second.ToString());
        return strMinute + ":" + strSecond;
    }

    string GetTimeStr(double time)
    {
        int minute = (int)(time / 60);
        // The seconds come from video_duration, not from the argument. With the field at 125, the
        // result is "02:05".
        int second = ((int)video_duration - minute * 60);
        string strMinute = (minute < 10 ? "0" + minute.ToString() : minute.ToString());
        string strSecond = (second < 10 ? "0" + second.ToString() : second.ToString());
        return strMinute + ":" + strSecond;
    }

	public void ClickPlayPause()
    {
        // Ignored until the clip is prepared. Any toggle restarts the auto-hide countdown.
        if (!IsPrepared) return;

        if (IsPlaying)
        {
            vp.Pause();
            imgPlay.sprite = sprPlay;
        }
        else
        {
            vp.Play();
            imgPlay.sprite = sprPause;
        }
        timeHide = 0;
    }

    public void PlayVideo()
    {
        if (vp.isPrepared)
        {
            vp.Play();
        }
    }

    public void PauseVideo()
    {
        if (vp.isPrepared)
        {
            vp.Pause();
        }
    }

    public void LoopVideo()
    {
        if (!IsPrepared) return;

        // Toggles looping and shows the state through the loop icon's alpha: 1 when on, 0.3 when
        // off.
        isLoop = !isLoop;
        if (isLoop)
        {
            imgLoop.color = new Color(1, 1, 1, 1);
        }
        else
        {
            imgLoop.color = new Color(1, 1, 1, 0.3f);
        }

        vp.isLooping = isLoop;
        timeHide = 0;
    }
    public void Seek()
    {
        if (!IsPrepared) return;
        slider.value = Mathf.Clamp(slider.value, 0, 1);
        // Maps the slider fraction onto the clip length, so 0.25 on a 60 s clip seeks to 15 s.
        vp.time = slider.value * video_duration;
        timeHide = 0;
    }

    /// <summary>
    /// Showing the controls pauses a playing clip, and hiding them here resumes a paused one. The
    /// timed hide does not resume.
    /// </summary>
    public void ShowHidePlayer()
    {
        if (isControlsShown)
        {
            if (!IsPlaying)
            {
                vp.Play();
                imgPlay.sprite = sprPause;
            }

            panelPlayer.SetActive(false);
            btnPause.SetActive(false);
            if(gameManager.buttonPanelSkip != null)
            {
                gameManager.buttonPanelSkip.SetActive(false);
            }

            timeHide = 0;
            isControlsShown = false;
        }
        else
        {
            if (IsPlaying)
            {
                vp.Pause();
                imgPlay.sprite = sprPlay;
            }
           
            panelPlayer.SetActive(true);
            btnPause.SetActive(true);
            if(gameManager.buttonPanelSkip != null)
            {
                gameManager.buttonPanelSkip.SetActive(true);
            }
            timeHide = 0;
            isControlsShown = true;

        }
    }
    public void RegisterIntroStateCallback(IntroStateCallback callback)
    {
        mIntroStateCallback = callback;
    }

    void DeliverStartIntroState()
    {
        mIntroStateCallback?.Invoke(gameId);
    }
}
