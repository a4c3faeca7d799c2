/*
 * Plays the opening guide: the owl slides to the centre, starts talking, the gameplay guide voice
 * plays, and a 3-2-1 countdown switches between three number images. Guide steps pass a step name
 * through PlayGuidingVoice to DoActionAfterAudioEnd, which chooses the next coroutine. A
 * "permission" step plays its own voice, raises the CheckQuyen count in PlayerPrefs and then
 * returns to the gameplay guide unless guideState shows it has already started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ISpeakTutorialController : MonoBehaviour
{
	private GameISpeakManager manager;

	public GameObject owl;

	/// <summary>
	/// Set by CheckPermission; AfterGrantPermission acts only once it is set.
	/// </summary>
	private bool isShowPermission;

	public List<Image> imgNum;

	public enum ISpeakGuideState
	{
		showGuidePermission = 1,
		showGuidePermissionDone = 2,

		showGuideGameplay = 3,
		showGuideGameplayDone = 4
	}

	/// <summary>
	/// PlayGuidingVoice sets showGuideGameplay when the gameplay guide starts, which keeps
	/// AfterGrantPermission from starting it a second time.
	/// </summary>
	public ISpeakGuideState guideState = ISpeakGuideState.showGuidePermission;


	private void Awake()
	{
		manager = GetComponentInParent<GameISpeakManager>();
	}

	private void Start()
	{
		StartGuide();
	}

	public void StartGuide()
	{
		// Ubah posisi cú hướng về giữa màn chơi
		owl.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, -157, -1), 1.5f)
			.SetLoops(1).SetEase(Ease.Linear)
			.OnComplete(() => SetOwlAnim());
		return;

	}
	private void SetOwlAnim()
	{
		owl.GetComponent<Animator>().SetTrigger("isTalking");

		// ISpeak guide
		PrepareToStartGameplay();
	}

	private void DoActionAfterAudioEnd(bool isEnd, string step)
	{
		// A false flag does nothing; an unknown step goes to the countdown like "startGame".
		if (isEnd)
		{
			switch (step)
			{
				case "permission":
					StartCoroutine(CheckPermission());
					break;
				case "startGame":
					StartCoroutine(ShowCountdownTime());
					break;
				default:
					StartCoroutine(ShowCountdownTime());
					break;
			}
		}
	}

	private IEnumerator PlayGuidingVoice(string step, System.Action<bool, string> callback)
	{
		SoundManager.instance.StopfxSource();
		switch (step)
		{
			case "permission":
				SoundManager.instance.PlayFxSound(SoundManager.instance.ISPEAK_GUIDE_PERMISSION);
				// Waits the clip's length only when fxSource holds a clip, then 0.5 s more; an
				// unknown step waits 1 s instead.
				if (SoundManager.instance.fxSource.clip != null)
					yield return new WaitForSeconds(SoundManager.instance.fxSource.clip.length);
				yield return new WaitForSeconds(0.5f);
				break;

			case "startGame":
				guideState = ISpeakGuideState.showGuideGameplay;
				SoundManager.instance.PlayFxSound(SoundManager.instance.ISPEAK_GUIDE_GAME);
				if (SoundManager.instance.fxSource.clip != null)
					yield return new WaitForSeconds(SoundManager.instance.fxSource.clip.length);
				yield return new WaitForSeconds(0.5f);
				break;

			default:
				yield return new WaitForSeconds(1f);
				break;
		}
		yield return null;
		callback.Invoke(true, step);
	}

	private IEnumerator CheckPermission()
	{
		yield return null;

		isShowPermission = true;

		// Danh dau cho phep truy cap mic
		int permissionCount = PlayerPrefs.GetInt("CheckQuyen", 0);
		// A missing key reads 0 and becomes 1; after StartGame wrote 1 it becomes 2.
		permissionCount += 1;
		PlayerPrefs.SetInt("CheckQuyen", permissionCount);

		yield return new WaitForSeconds(0.5f);

		AfterGrantPermission();
	}

	public void PrepareToStartGameplay()
	{
		StartCoroutine(PlayGuidingVoice("startGame", DoActionAfterAudioEnd));
	}

	private IEnumerator ShowCountdownTime()
	{
		yield return new WaitForSeconds(0.5f);
		// The owl is hidden before the countdown; imgNum needs at least three images, shown from
		// index 2 down to 0 a second apart with the same sound each time.
		owl.SetActive(false);

		SetImageNumerByTime(2);
		SoundManager.instance.PlayFxSound("3 2 1 new");
		yield return new WaitForSeconds(1f);

		SetImageNumerByTime(1);
		SoundManager.instance.PlayFxSound("3 2 1 new");
		yield return new WaitForSeconds(1f);

		SetImageNumerByTime(0);
		SoundManager.instance.PlayFxSound("3 2 1 new");
		yield return new WaitForSeconds(1f);
	}

	private void SetImageNumerByTime(int step)
	{
		// Shows only the chosen image; values other than 0, 1 and 2 leave all three as they are.
		switch (step)
		{
			case 0:
				imgNum[0].gameObject.SetActive(true);
				imgNum[1].gameObject.SetActive(false);
				imgNum[2].gameObject.SetActive(false);
				break;
			case 1:
				imgNum[0].gameObject.SetActive(false);
				imgNum[1].gameObject.SetActive(true);
				imgNum[2].gameObject.SetActive(false);
				break;
			case 2:
				imgNum[0].gameObject.SetActive(false);
				imgNum[1].gameObject.SetActive(false);
				imgNum[2].gameObject.SetActive(true);
				break;
			default: break;
		}
	}

	// Return callback after grant/decline permission
	private void AfterGrantPermission()
	{
		// Starts the gameplay guide only if it has not already begun.
		if (isShowPermission == true)
		{
			if(guideState != ISpeakGuideState.showGuideGameplay)
				PrepareToStartGameplay();
		}
	}

}
