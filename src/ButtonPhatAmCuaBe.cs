/*
 * Plays a user's recorded audio from urlUser: the first tap downloads it, and later taps replay
 * the cached clip. A missing URL shows a "not available" alert, and a failed download shows an
 * error alert. The downloaded clip is also passed to PanelLessonReportL1's listener.
 */
using L1;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ButtonPhatAmCuaBe : MonoBehaviour
{
    public string urlUser = string.Empty;
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private GameObject speakAlert;
    [SerializeField]
    private Image imgSpeakAlert;
    [SerializeField]
    private Sprite spError;
    [SerializeField]
    private Sprite spNotAvailable;

    /// <summary>
    /// Set by the first successful download and reused by every later tap.
    /// </summary>
    private AudioClip audioClipUser;

    public void SetURLAudio(string _urlUser)
    {
        urlUser = _urlUser;
    }

    public void OnClickUSerSpeak()
    {
        if (!string.IsNullOrEmpty(urlUser))
        {
            if (audioClipUser == null)
            {
                // Once the request ends, the callback either plays the clip or shows the error
                // alert.
                StartCoroutine(LoadAudioClip(urlUser, CallbackDownloadAudio));
            }
            else
            {
                source.clip = audioClipUser;
                source.Play();
            }
        }
        else
        {
            Debug.Log("url user null");
            if (speakAlert)
            {
                speakAlert.SetActive(true);
                // SetNativeSize resizes the image to the chosen sprite, so each alert sprite shows
                // at its own size.
                imgSpeakAlert.sprite = spNotAvailable;
                imgSpeakAlert.SetNativeSize();
            }
        }
    }

    private void CallbackDownloadAudio(bool isDone)
    {
        if (isDone)
        {
            Debug.Log("download done");
            source.clip = audioClipUser;
            source.Play();
        }
        else
        {
            if (speakAlert)
            {
                speakAlert.SetActive(true);
                imgSpeakAlert.sprite = spError;
                imgSpeakAlert.SetNativeSize();
            }
        }
    }

    System.Collections.IEnumerator LoadAudioClip(string urlClip,System.Action<bool> callback)
    {
        // The type defaults to WAV, and only a ".mp3" ending, matched case-sensitively, selects
        // MPEG; for example, "a.MP3" is requested as WAV.
        AudioType audioType = AudioType.WAV;
        if (urlClip.EndsWith(".mp3"))
            audioType = AudioType.MPEG;
        if (urlClip.EndsWith(".wav"))
            audioType = AudioType.WAV;

        UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(urlClip, audioType);

        yield return www.SendWebRequest();
        // Only a downloaded clip is read and kept for later taps; a failed one shows the error alert.
        bool isDone = !www.isNetworkError && !www.isHttpError;
        if (isDone)
        {
            audioClipUser = DownloadHandlerAudioClip.GetContent(www);

            // The clip goes to the report listener too.
            PanelLessonReportL1.actionSpeakOnClick?.Invoke(audioClipUser);       
        }
        www.Dispose();
        // The callback runs after Dispose with the isDone computed earlier, so it reads only the
        // stored clip and never the request.
        callback(isDone);

    }
}
