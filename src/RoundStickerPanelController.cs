/*
 * Shows the sticker won in a round and then hands control back to the game. Init activates the
 * panel, loads the round's sticker from the local cache, plays a cheer and shakes the sticker
 * under a firework. The Next button appears after three seconds, and clicking it unpauses audio,
 * restores time scale and reports the step id. All timing uses realtime waits and independent
 * tweens, so it runs while time is stopped. LoadBg sets the background separately from the part
 * info.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RoundStickerPanelController : MonoBehaviour
{
    [SerializeField] private AudioSource sourceAudio;
    [SerializeField] private AudioClip mCheerClip;

    [SerializeField] private Image mBg;
    [SerializeField] private Image mSticker;

    [SerializeField] private Button mNextButton;

    [SerializeField] GameObject firework;

    public delegate void ResumeGameCallback(int mStepId);

    /// <summary>
    /// Part, step and round of the sticker being shown. Each stays -1 until LoadBg or Init sets it.
    /// </summary>
    int mCurrentPart = -1;
    int mCurrentStep = -1;
    int mCurrentRound = -1;

    private ResumeGameCallback mResumeGameCallback;

    private void Start()
    {
        mNextButton.onClick.AddListener(OnClickNext);
    }
    public void RegisterResumeGameCallback(ResumeGameCallback callback)
    {
        this.mResumeGameCallback = callback;
    }

    private void DeliverResumeGame()
    {
        this.mResumeGameCallback?.Invoke(mCurrentStep);
    }
    public void Init(int currentStepId, int currentRoundIndex)
    {
        this.mCurrentStep = currentStepId;
        mCurrentRound = currentRoundIndex;
        this.gameObject.SetActive(true);
        ShowSticker();
    }
    public void LoadBg(int currentPartId)
    {
        mCurrentPart = currentPartId;
        if (APIRequest.instance.IsValidPartInfo(mCurrentPart))
        {
            LoadImageFromLocal(APIRequest.instance.school_PartInfo.data.urlStickerBg, mBg).Forget();
        }
    }

    IEnumerator PlayEffect()
    {
        // The firework is spawned at the sticker's x and y with z at 0. It is destroyed after 2.9
        // s, just before the 3 s shake ends.
        GameObject fireworkGO = Instantiate(firework, new Vector3(mSticker.transform.position.x, mSticker.transform.position.y), Quaternion.identity);
        mSticker.transform.DOShakePosition(3f, new Vector3(20f, 20f, 1f), 17, 44, false, true).SetUpdate(true);
        yield return new WaitForSecondsRealtime(2.9f);
        Destroy(fireworkGO);
    }

    private void ShowSticker()
    {
        // The sticker image is switched on once loading finishes, even when no sprite was
        // returned.
        LoadImageFromLocal(APIRequest.instance.GetRoundStickerURL(mCurrentStep, mCurrentRound), mSticker, true).Forget();
        StartCoroutine(DelayShowNextButton());

        PlayAudioClip(mCheerClip);
        StartCoroutine(PlayEffect());
    }

    private async UniTaskVoid LoadImageFromLocal(string mUrl, Image mTargetImage, bool mManualActive = false)
    {
        Sprite mSprite = await IntroGamesController.GetSprite(mUrl);
        // A failed load keeps the sprite the image already had.
        if (mSprite) mTargetImage.sprite = mSprite;
        if (mManualActive) mTargetImage.gameObject.SetActive(true);
    }

    IEnumerator DelayShowNextButton()
    {
        yield return new WaitForSecondsRealtime(3.0f);
        mNextButton.gameObject.SetActive(true);
    }

    public void ResetPanel()
    {
        this.gameObject.SetActive(false);
        // The sticker stays hidden until the next load switches it on.
        mSticker.gameObject.SetActive(false);
    }

    private void OnClickNext()
    {
        // Clears the paused audio and time state before the resume callback runs, so the game
        // continues at normal speed with sound.
        AudioListener.pause = false;
        Time.timeScale = 1f;
        mNextButton.gameObject.SetActive(false);
        DeliverResumeGame();
    }

    private void PlayAudioClip(AudioClip mClip)
    {
        if (sourceAudio && mClip)
        {
            // Lets the cheer play even while AudioListener.pause is set.
            sourceAudio.ignoreListenerPause = true;
            sourceAudio.PlayOneShot(mClip);
        }
    }

}
