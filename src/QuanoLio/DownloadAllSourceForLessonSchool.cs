/*
 * Fetches the game list for each part of the current lesson, then downloads the parts' resources
 * on request. OnEnable requests every part in LessonAndPartIdentity.partIdentity and posts
 * CAN_DOWNLOAD once all the requests succeed; a failure posts DOWNLOAD_FAILED. A DOWNLOAD_START
 * event gives each part to a DownloadSouceByPart and waits for DEFINESchool._totalPartLoaded to
 * reach the part count. It then stores the lesson id and posts DOWNLOAD_SUCCESS. OnDestroy resets
 * the shared static counters.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace QuanoLio
{
    public class DownloadAllSourceForLessonSchool : MonoBehaviour
    {
        private int _indexTotalGetPartSuccess;
        void Start()
        {
            this.RegisterListener(EventID.DOWNLOAD_START, (param) =>
            {
                StartDownloadAllSource().Forget();
            });
        }

        void OnEnable()
        {
            GetDataLesson().Forget();
        }

        private async UniTaskVoid GetDataLesson()
        {
            // Counted afresh on each enable, so the wait below can end again.
            _indexTotalGetPartSuccess = 0;
            for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
            {
                GetDataPartOfLesson(LessonAndPartIdentity.partIdentity[i].partIdentity);
            }

            // The condition is polled each frame. If any part failed, the count never reaches the
            // total and CAN_DOWNLOAD is not posted for this enable.
            await UniTask.WaitUntil(() => _indexTotalGetPartSuccess == LessonAndPartIdentity.partIdentity.Count);
            
            this.PostEvent(EventID.CAN_DOWNLOAD);
        }
        
        void GetDataPartOfLesson(int _idPart)
        {
            CallApiListGame(_idPart,CallbackListGame).Forget();
        }
        
        async UniTaskVoid CallApiListGame(int idPart,System.Action<bool> callback)
        {
            var _callbackApiListGame = await APIRequest.instance.TaskGetListGame(idPart);
            callback(_callbackApiListGame);
        }

        /// <summary>
        /// The null check reads the shared APIRequest.instance.dataListGame, not a result for this
        /// part, so it sees whichever list was written last.
        /// </summary>
        public void CallbackListGame(bool isDone)
        {
            // A success with a null game list is a failure too.
            if (isDone && APIRequest.instance.dataListGame.games != null)
            {
                _indexTotalGetPartSuccess++;
            }
            else
            {
                Debug.LogError("call back list Game FLASE");
                this.PostEvent(EventID.DOWNLOAD_FAILED);
            }
        }
        
        private async UniTaskVoid StartDownloadAllSource()
        {
            // With zero parts, and the counters reset, both values are 0, so the wait ends at once
            // and the lesson id is stored without downloading anything.
            DEFINESchool._totalPartNeedDownload = LessonAndPartIdentity.partIdentity.Count;
            for (int i = 0; i < LessonAndPartIdentity.partIdentity.Count; i++)
            {
                DownloadSouceByPart downloader = new DownloadSouceByPart();
                downloader.InitData(LessonAndPartIdentity.partIdentity[i].partIdentity);
                if (DataManager.Instance.quanoLioConfig._isDownloadIntro)
                {
                    downloader.DownloadIntro(LessonAndPartIdentity.partIdentity[i].partIdentity);
                }
            }

            // Only successes are counted here. An error sets DEFINESchool.isDownloadError instead,
            // and this wait keeps polling.
            await UniTask.WaitUntil(() => DEFINESchool._totalPartLoaded == DEFINESchool._totalPartNeedDownload);
            // DEFINESchool._hasDownloadLesson compares lesson ids against this stored id.
            PlayerPrefs.SetInt(DEFINESchool.LESSON_HAS_DOWNLOADED,DataManager.Instance._homeLessonCurrentSchool._id);
            this.PostEvent(EventID.DOWNLOAD_SUCCESS);
        }
        
        void OnApplicationQuit()
        {
            DataGameMapper.UseCancellationTokenSource();
        }
        void OnDestroy()
        {
            DEFINESchool._totalPartLoaded = 0;
            DEFINESchool._totalPartNeedDownload = 0;
            DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
            DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
            DataGameMapper.UseCancellationTokenSource();
        }
    }
}
