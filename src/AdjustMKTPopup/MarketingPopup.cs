/*
 * Loads a marketing popup's background image, close image and optional sound from the popup list
 * saved in PlayerPrefs. When no list is saved, it fetches the list first. FetchDataPopup picks the
 * entry whose name matches popupName and hands each image to DEFINESchool.LoadImage along with a
 * local file path under PATH_LOCAL/MKT. It then downloads and plays the audio before it calls
 * callback. When no entry matches, the object hides and callback never runs.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using QuanoLio;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace AdjustMKTPopup
{
    /// <summary>
    /// A marketing popup whose art and sound come from the marketing popup list that
    /// APIRequest.TaskGetPopupMKT keeps under DataMKT.KEY_MKT_POPUP (fetched when none is kept): the
    /// entry named after the popup. Without such an entry the popup hides.
    /// </summary>
    public class MarketingPopup : MonoBehaviour
    {
        [SerializeField] protected Image imgBackground;
        [SerializeField] protected Image imgClose;
        [SerializeField] protected AudioSource audioSource;

        protected async UniTaskVoid FetchDataPopup(string popupName, Image background, Image close, AudioSource audio, Action callback)
        {
            if (!PlayerPrefs.HasKey(DataMKT.KEY_MKT_POPUP))
                await APIRequest.instance.TaskGetPopupMKT();
            string json = PlayerPrefs.GetString(DataMKT.KEY_MKT_POPUP, "");
            // An empty saved string is not parsed, so the popup hides just as it does when no
            // entry matches.
            DataMKTItem popup = string.IsNullOrEmpty(json) ? null
                : JsonConvert.DeserializeObject<DataMKT>(json)?.data?.FirstOrDefault(x => x.name == popupName);
            if (popup == null)
            {
                gameObject.SetActive(false);
                return;
            }
            DEFINESchool.LoadImage(popup.image, background, LocalFile(popup.image));
            DEFINESchool.LoadImage(popup.image_close, close, LocalFile(popup.image_close));
            if (!string.IsNullOrEmpty(popup.audio))
            {
                // An audio path without "://" is taken as relative to LocalPathUtils.domain.
                string url = popup.audio.Contains("://") ? popup.audio : LocalPathUtils.domain + popup.audio;
                using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV))
                {
                    // A failed send is caught here and detected through the error flags below; on
                    // failure the clip stays unset, but callback still runs.
                    try { await www.SendWebRequest(); } catch (UnityWebRequestException) { }
                    if (!www.isNetworkError && !www.isHttpError)
                    {
                        audio.clip = DownloadHandlerAudioClip.GetContent(www);
                        audio.Play();
                    }
                }
            }
            callback?.Invoke();
        }

        private static string LocalFile(string url)
        {
            // Only the URL's file name is kept, so "a/b/bg.png" maps to PATH_LOCAL/MKT/bg.png; a
            // null or empty URL gives null.
            return string.IsNullOrEmpty(url) ? null : Path.Combine(DEFINESchool.PATH_LOCAL, "MKT", Path.GetFileName(url));
        }
    }
}
