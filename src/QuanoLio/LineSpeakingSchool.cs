/*
 * One row of the speaking list, holding a word label and a sample audio URL. The first click
 * downloads the clip, caches it and passes it to the callback the report screen registered; later
 * clicks reuse the cached clip. A failed download shows an alert and passes null to that callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using UnityWebRequest = UnityEngine.Networking.UnityWebRequest;

namespace QuanoLio
{
    public class LineSpeakingSchool : MonoBehaviour
    {
        public string urlDefault = string.Empty;
        [SerializeField] private TextMeshProUGUI _txtName;
        [SerializeField] private GameObject speakAlert;
        [SerializeField] TMP_Text _txtAlert;

        AudioClip audioClipDefault;
        Action<AudioClip> _cb;
        [SerializeField] private GameObject _objBorder;

        public void SetContent(string _content)
        {
            if (!_txtName)
            {
                return;
            }
            _txtName.text = _content;
        }

        public void ShowBorder(bool _isFinal)
        {
            if (_isFinal)
            {
                _objBorder.SetActive(false);
            }
        }

        public void SetURLAudio(string _urlDefault)
        {
            urlDefault = _urlDefault;
        }

        public void RegisterAction(System.Action<AudioClip> actionClick)
        {
            _cb = actionClick;
        }

        /// <summary>
        /// The null callback is sent only when speakAlert is assigned.
        /// </summary>
        private void CallbackDownloadAudio(bool isDone)
        {
            if (isDone)
            {
                Debug.Log("download done");
            }
            else
            {
                if (speakAlert)
                {
                    _txtAlert.text = "Đã xảy ra lỗi. Vui lòng thử lại sau.";
                    speakAlert.SetActive(true);
                    _cb?.Invoke(null);
                }
            }
        }

        public void OnClickDefaultSpeak()
        {
            if (urlDefault != null)
            {
                if (audioClipDefault == null)
                {
                    StartCoroutine(LoadAudioClip(urlDefault, CallbackDownloadAudio));
                }
                else
                {
                    _cb?.Invoke(audioClipDefault);
                }
            }
        }

        /// <summary>
        /// The audio type follows the URL's extension: ".mp3" uses MPEG, and ".wav" or any other
        /// ending uses WAV.
        /// </summary>
        IEnumerator LoadAudioClip(string urlClip, Action<bool> callback)
        {
            var audioType = AudioType.WAV;
            if (urlClip.EndsWith(".mp3"))
            {
                audioType = AudioType.MPEG;
            }
            if (urlClip.EndsWith(".wav"))
            {
                audioType = AudioType.WAV;
            }
            var www = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(urlClip, audioType);
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                www.Dispose();
                // On failure the request is disposed and the cache stays null, so the next click
                // tries the download again.
                callback?.Invoke(false);
                yield break;
            }
            audioClipDefault = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(www);
            // The clip goes to the row's callback before the request is disposed and before the
            // completion callback runs.
            _cb?.Invoke(audioClipDefault);
            www.Dispose();
            callback?.Invoke(true);
        }
    }
}
