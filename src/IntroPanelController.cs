/*
 * Plays the owl guide shown before a step. Init activates the panel, the owl flies to a fixed
 * spot, and it talks while the step's intro audio plays. It then flies onto the guide button and
 * reports the step id to the registered callback. Each stage starts the next from a tween
 * completion or an awaited delay, and every tween and wait ignores Time.timeScale, so the sequence
 * still runs while time is stopped. ResetPanel puts the owl back at the position captured in Awake
 * and hides the panel.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using UnityEngine;

public class IntroPanelController : MonoBehaviour
{
    [SerializeField] private StatusManagerWhilePlayingGame gameManager;
    [SerializeField] private GameObject owl;
    [SerializeField] AudioSource sourceAudio;
    [SerializeField] AudioClip mDefaultClip;

    public delegate void IntroEndCallback(int mStepId);

    /// <summary>
    /// Null until Awake records the owl's starting anchored position.
    /// </summary>
    private Vector3? owlStartPosition = null;
    /// <summary>
    /// Step id given to Init and passed back to the intro-end callback.
    /// </summary>
    int mCurrentStep = -1;

    AudioClip mCurrentClip = null;

    private IntroEndCallback mIntroEndCallback;
    private void Awake()
    {
        owlStartPosition = owl.GetComponent<RectTransform>().anchoredPosition;
    }
    public void RegisterIntroEndCallback(IntroEndCallback callback)
    {
        // Only one callback is held, so registering again replaces the previous one.
        this.mIntroEndCallback = callback;
    }

    private void DeliverIntroEnd()
    {
        this.mIntroEndCallback?.Invoke(mCurrentStep);
    }
    public void Init(int currentStepId)
    {
        this.mCurrentStep = currentStepId;
        this.gameObject.SetActive(true);
        StartGuide();
    }

    public void ResetPanel()
    {
        if (owlStartPosition.HasValue)
        {
            RectTransform rectTransform = owl.GetComponent<RectTransform>();
            if (rectTransform) rectTransform.anchoredPosition = owlStartPosition.Value;
        }
        mCurrentClip = null;
        this.gameObject.SetActive(false);
    }

    private void StartGuide()
    {
        // SetUpdate(true) keeps the tween moving even when timeScale is 0.
        owl.GetComponent<RectTransform>()
            .DOLocalMove(new Vector3(0f, -157f, 0f), 1.5f).SetEase(Ease.Linear).SetUpdate(true)
            .OnComplete(SetOwlAnim);
    }

    private void SetOwlAnim()
    {
        owl.GetComponent<Animator>().SetTrigger("isTalking");
        PrepareToStartGameplay();
    }

    private void PrepareToStartGameplay()
    {
        PlayGuidingVoice().Forget();
    }

    private async UniTaskVoid PlayGuidingVoice()
    {
        SoundManager.instance.StopfxSource();
        // If the step is not in the current part, no voice plays and the owl flies off straight
        // away.
        if (APIRequest.instance.IsExistsStepIdInPart(mCurrentStep))
        {
            AudioClip intro = await IntroGamesController.GetAudioClip(APIRequest.instance.GetIntroStepAudioVn(mCurrentStep));
            // Falls back to the default clip when the cached intro is missing or cannot be
            // decoded.
            if (intro)
            {
                mCurrentClip = intro;
                PlayClip(mCurrentClip);
                // Waits for the length of the clip, ignoring time scale: a 2.5 s clip gives 2500
                // ms.
                await UniTask.Delay((int)(1000 * mCurrentClip.length), true);
            }
            else
            {
                PlayClip(mDefaultClip);
                await UniTask.Delay((int)(1000 * mDefaultClip.length), true);
            }
        }
        owl.GetComponent<Animator>().SetTrigger("isFlying");
        MoveToGuideVNPosition();
    }

    private void MoveToGuideVNPosition()
    {
        // Both gameManager and a parent Canvas are required, because calling .Value on a null
        // result throws InvalidOperationException.
        var buttonPosition = gameManager?.GuideVNBtnTransform().position;
        Vector3 worldPosition = buttonPosition.Value;
        // Converts the button's world position into the canvas's local space, where the
        // DOLocalMove target is given.
        var canvasPosition = this.GetComponentInParent<Canvas>()?.transform.InverseTransformPoint(worldPosition);
        Vector3 targetPosition = canvasPosition.Value;
        owl.GetComponent<RectTransform>()
            .DOLocalMove(targetPosition, 1.1f).SetEase(Ease.InQuart).SetUpdate(true)
            .OnComplete(DeliverIntroEnd);
    }

    private void PlayClip(AudioClip mClip)
    {
        if (sourceAudio != null && mClip != null)
        {
            // PlayOneShot lets clips overlap instead of replacing the clip on the source.
            sourceAudio.PlayOneShot(mClip);
        }
    }
}
