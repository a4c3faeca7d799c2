/*
 * Downloads an MP3 from LocalPathUtils.domain plus urlAudio and plays it through audioSource on
 * each click.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ButtonPhatAmChuan : MonoBehaviour
{
    public AudioSource audioSource;
    public string urlAudio;

    System.Collections.IEnumerator LoadAudioClip(string urlClip)
    {
        UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(urlClip, AudioType.MPEG);

        yield return www.SendWebRequest();
        // Only a downloaded clip is read and played.
        if (!www.isNetworkError && !www.isHttpError)
        {
            AudioClip ac = DownloadHandlerAudioClip.GetContent(www);
            audioSource.clip = ac;
            audioSource.Play();
        }
        www.Dispose();
    }

    public void OnClickOpenAudio()
    {
        // A null urlAudio starts nothing, but an empty one still requests the bare domain. No clip
        // is cached, so every click downloads again.
        if (urlAudio != null)
            StartCoroutine(LoadAudioClip(LocalPathUtils.domain + urlAudio));
    }
}
