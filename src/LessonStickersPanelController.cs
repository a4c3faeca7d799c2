/*
 * Runs the sticker-finish screen of a lesson. On Start it loads the background image, plays a
 * congratulation clip and then a second clip, and shows the next button after five seconds.
 * Clicking next shows loading, switches to portrait and loads the home scene.
 */
using System.Collections;
using QuanoLio;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class LessonStickersPanelController : MonoBehaviour
{
    [SerializeField] private AudioSource sourceAudio;
    [SerializeField] private AudioClip mCongratulation;
    [SerializeField] private AudioClip mClip;

	[SerializeField] private Image mBg;
	[SerializeField] private Button mNextButton;

    [SerializeField] private GameObject mLoading;

    private void Start()
    {
        LoadBg();
		StartCoroutine(PlayAudioWithDelay());
		StartCoroutine(DelayShowNextButton());
    }

    private void LoadBg()
    {
        // The image is only requested when the current lesson's overview is valid; otherwise the
        // serialized background stays.
        if (APIRequest.instance.IsValidLessonOverview(DataManager.Instance.getIdLesson()))
            LoadImageFromLocal(APIRequest.instance.dataTutorialSchool.data.stickerFinishUrl, mBg).Forget();
    }

    private async UniTaskVoid LoadImageFromLocal(string mUrl, Image mTargetImage)
    {
        Sprite sp = await IntroGamesController.GetSprite(mUrl);
        // A null sprite keeps the current one.
        if (sp)
            mTargetImage.sprite = sp;
    }

    private void ShowLoading(bool _isShow)
    {
        mLoading.SetActive(_isShow);
    }

	IEnumerator DelayShowNextButton()
	{
		// This is a realtime wait, so the button appears after five seconds even when timeScale is
		// 0.
		yield return new WaitForSecondsRealtime(5);
		this.mNextButton.gameObject.SetActive(true);
	}

    public void OnClickNext()
    {
        StartCoroutine(LoadNextScene());
    }

    private IEnumerator LoadNextScene()
    {
        ShowLoading(true);
        FullScreen.instance.ShowPortraid();
        // Unlike the button delay, this wait uses scaled time, so it lasts 0.5 s only at timeScale
        // 1.
        yield return new WaitForSeconds(0.5f);
        DataManager.Instance.quanoLioConfig._isShowPopupVoteEnergy = true;
        DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
    }

    private IEnumerator PlayAudioWithDelay()
    {
        if (sourceAudio)
        {
            if (mCongratulation)
            {
                sourceAudio.clip = mCongratulation;
                sourceAudio.Play();

                yield return new WaitForSeconds(mCongratulation.length);
            }

            // The one-second gap runs even when mCongratulation is unset, so in that case the
            // second clip starts after about one second.
            yield return new WaitForSeconds(1);

            if (mClip)
            {
                sourceAudio.clip = mClip;
                sourceAudio.Play();

                yield return new WaitForSeconds(mClip.length);
            }
        }
    }
}
