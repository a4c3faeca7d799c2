/*
 * Plays a local file named by url from persistentDataPath/VideoGame on a VideoPlayer assigned in
 * the Inspector, with a slider, time labels, play and loop icons, and a panel that hides itself.
 * Start prepares the clip with no timeout, stores its length and starts playback, and Update keeps
 * the controls in step. While the object exists, the parent's back button is hidden. The button is
 * shown again when a non-looping clip ends or OnClickButtonBack runs, and in both cases the whole
 * object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoGameTT : MonoBehaviour
{
	[SerializeField]
	private GameObject videoPlayerObject;
	private VideoPlayer vp;
	public float time;
	public string url;

	public Slider slider;
	public Image imgPlay;
	public Image imgLoop;
	public Sprite sprPlay;
	public Sprite sprPause;
	public GameObject panelPlayer;
	public Text txtTime;
	public Text txtTimeMove;
	private bool isLoop;
	private float timeHide;
	private ulong video_duration;
    private StatusManagerWhilePlayingGame gameManager;

	void Awake ()
	{
        gameManager = GetComponentInParent<StatusManagerWhilePlayingGame>();
        vp = videoPlayerObject?.GetComponent<VideoPlayer> ();

        if (gameManager)
        {
            gameManager.btnBack.SetActive(false);
        }
	}

	IEnumerator Start ()
	{
		vp.url =Application.persistentDataPath + "/VideoGame/" + url;

		vp.Prepare();
        // There is no timeout here, so Start waits for however long preparation takes.
        yield return new WaitUntil(() => (bool)vp?.isPrepared);
        // Stored before PlayVideoAndGame because GetTimeStr reads this field.
        video_duration = Duration;
        StartCoroutine (PlayVideoAndGame());
    }

	IEnumerator PlayVideoAndGame()
	{
		//truyen doi tuong time
		txtTime.text = GetTimeStr(Duration);
		vp.Play ();

		videoPlayerObject.GetComponent<RawImage> ().enabled = true;
		vp.loopPointReached += OnMovieFinished;
		yield return null;
	}

	private void OnMovieFinished(VideoPlayer player)
	{
		// A looping clip raises this at each loop point and plays on.
		if (player.isLooping)
		{
			return;
		}
		player.Stop();
        if (gameManager)
        {
            gameManager.btnBack.SetActive(true);
        }
        vp.targetTexture.DiscardContents();
        vp.targetTexture.Release();
        // The whole object is removed once the clip ends unless it loops, so Repeat only works until then.
        Destroy (gameObject);
	}

	public void ClearOutRenderTexture(RenderTexture renderTexture) {
		// clear the RenderTexture
		RenderTexture rt = RenderTexture.active;
		RenderTexture.active = renderTexture;
		GL.Clear(true, true, Color.clear);
		RenderTexture.active = rt;
	}

	public void OnClickButtonBack()
	{
        if (gameManager)
        {
            gameManager.btnBack.SetActive(true);
        }
		Destroy(gameObject); 
	}

	public void Repeat()
	{
		vp?.Play();
	}

	public bool IsPlaying
	{
        get { return (bool)vp?.isPlaying; }
	}
    public bool IsLooping
    {
        get { return (bool)vp?.isLooping; }
    }


    public bool IsPrepared
    {
        get { return (bool)vp?.isPrepared; }
    }
    public double VideoTime
    {
        get 
        {
            return (double)vp?.time; 
        }
    }
    public ulong Duration
    {
        get 
        {
            // Truncated to whole seconds, so 900 frames at 30 fps gives 30.
            return (ulong)(vp?.frameCount / vp?.frameRate);
        }
    }
    public float NTime
    {
        get
        {
			return (float)VideoTime / (float)video_duration;
		}
	}

	void Update()
	{
		if (panelPlayer.activeInHierarchy)
		{
			// timeHide grows only while the panel is shown, and the panel hides at 3 s.
			// ShowHidePlayer resets the count when the panel reopens.
			timeHide +=Time.deltaTime;
			if(timeHide >= 3)
			{
				panelPlayer.SetActive(false);
			}
		}
		if (!IsPrepared)return;
		if(video_duration != 0)
			slider.value = NTime;
		txtTimeMove.text = GetTimeMoveStr (VideoTime);

		// Only switches the icon to pause while playing. The play icon is set by ClickPlayPause.
		if(IsPlaying && imgPlay.sprite != sprPause)
		{
			imgPlay.sprite = sprPause;
		}
	}

	string GetTimeMoveStr(double time)
	{
		int minute = (int)(time / 60);
		int second = (int)(time % 60);
		string strMinute = (minute < 10 ? "0" + minute.ToString() : minute.ToString ());
		string strSecond = (second < 10 ? "0" + second.ToString() : second.ToString ());
		return strMinute + ":" + strSecond;
	}

	string GetTimeStr(double time)
	{
		int minute = (int)(time / 60);
		int second = ((int)video_duration - minute * 60);
		string strMinute = (minute < 10 ? "0" + minute.ToString() : minute.ToString ());
		string strSecond = (second < 10 ? "0" + second.ToString() : second.ToString ());
		return strMinute + ":" + strSecond;
	}

	public void ClickPlayPause()
	{
		if (IsPlaying)
		{
			vp?.Pause();
			imgPlay.sprite = sprPlay;
		}
		else
		{
			vp?.Play();
			imgPlay.sprite = sprPause;
		}
		timeHide = 0;
	}

	public void LoopVideo()
	{
		if (!IsPrepared)return;
		isLoop = !isLoop;
		if(isLoop)
		{
			imgLoop.color = new Color (1, 1, 1, 1);
		}
		else
		{
			imgLoop.color = new Color (1, 1, 1, 0.3f);
		}
		
		 vp.isLooping = isLoop;
		timeHide = 0;
	}

	public void Seek()
	{
		if (!IsPrepared)return;
		slider.value = Mathf.Clamp (slider.value,0, 1);
		vp.time = slider.value * video_duration;
		timeHide = 0;
    }

	public void ShowHidePlayer()
	{
		// Toggling the panel here neither pauses nor resumes playback.
		if (panelPlayer.activeInHierarchy)
		{
			panelPlayer.SetActive(false);
		}
		else
		{			
			panelPlayer.SetActive(true);		
			timeHide = 0;
		}
    }
}
