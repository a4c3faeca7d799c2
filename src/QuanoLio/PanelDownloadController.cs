/*
 * Drives a download panel with four views: idle (_objNormal_1), in progress (_objNormal_2),
 * success and failed. CAN_DOWNLOAD enables starting, and DOWNLOAD_SUCCESS or DOWNLOAD_FAILED
 * switch to a result view. OnStartDownload resets the shared DEFINESchool counters and error flag,
 * then posts DOWNLOAD_START. Each frame, Update checks the shared error flag and then network
 * reachability. On an error or lost connection during a download it cancels through DataGameMapper
 * and shows failure once; otherwise it redraws the progress bar from the shared file counts.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace QuanoLio
{
    public class PanelDownloadController : MonoBehaviour
    {
        [SerializeField] private GameObject _objNormal_1;
        [SerializeField] private GameObject _objNormal_2;
        [SerializeField] private GameObject _objSuccess;
        [SerializeField] private GameObject _objFailed;
        [SerializeField] private TMP_Text _txtProgress;
        [SerializeField] private Image _imgProgress;

        /// <summary>
        /// Set only by the CAN_DOWNLOAD event; until then OnStartDownload does nothing.
        /// </summary>
        private bool _isCanStart;
        /// <summary>
        /// Makes a lost connection fail a download once per outage; cleared when the network
        /// returns.
        /// </summary>
        private bool _isDisconnectNetwork;
        /// <summary>
        /// One-shot latch so a raised error flag is handled on only one frame.
        /// </summary>
        private bool _isCheckDownloadError;

        // Use this for initialization
        void Start()
        {
            this.RegisterListener(EventID.CAN_DOWNLOAD, param =>
            {
                GetDataDone();
            });

            this.RegisterListener(EventID.DOWNLOAD_SUCCESS, param =>
            {
                ShowStatus(true);
            });

            this.RegisterListener(EventID.DOWNLOAD_FAILED, param =>
            {
                ShowStatus(false);
            });

            ShowData();
        }

        private void ShowData()
        {
            DEFINESchool._totalPartLoaded = 0;
            DEFINESchool._totalPartNeedDownload = 0;
            _objNormal_1.SetActive(true);
            _objNormal_2.SetActive(false);
            _objSuccess.SetActive(false);
            _objFailed.SetActive(false);
            _txtProgress.text = "Loading 0%";
            _imgProgress.fillAmount = 0;
        }

        //-- Private
        private void ShowStatus(bool _isSuccess)
        {
            if (_isSuccess)
            {
                _objNormal_1.SetActive(false);
                _objNormal_2.SetActive(false);
                _objSuccess.SetActive(true);
                _objFailed.SetActive(false);
                string _audioPath = $"{Application.persistentDataPath}/AudioClip";
                string _datagamePath = $"{Application.persistentDataPath}/GameData";
                string _videogamePath = $"{Application.persistentDataPath}/VideoGame";

                // After success, DeleteAllSourceFolderIgnoreFolder runs on each of three data
                // folders, given the current lesson's id.
                DEFINESchool.DeleteAllSourceFolderIgnoreFolder(_audioPath, DataManager.Instance._homeLessonCurrentSchool._id.ToString());
                DEFINESchool.DeleteAllSourceFolderIgnoreFolder(_datagamePath, DataManager.Instance._homeLessonCurrentSchool._id.ToString());
                DEFINESchool.DeleteAllSourceFolderIgnoreFolder(_videogamePath, DataManager.Instance._homeLessonCurrentSchool._id.ToString());
            }
            else
            {
                _objNormal_1.SetActive(false);
                _objNormal_2.SetActive(false);
                _objSuccess.SetActive(false);
                _objFailed.SetActive(true);
            }
        }

        //-- End Private

        private void ShowProgress()
        {
            // Ratio of files done, e.g. 3 of 12 gives 0.25 and "LOADING 25"; 0 while the total is
            // still 0.
            float _currentFill = DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD == 0 ? 0 : (DEFINESchool.TOTAL_FILE_DOWNLOADED / (float)DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD);
            _imgProgress.fillAmount = _currentFill;
            // RoundToInt gives whole percents, e.g. 2 of 3 files is 0.667 and shows "LOADING 67%".
            _txtProgress.text = $"LOADING {Mathf.RoundToInt(_currentFill * 100)}%";
        }

        private void GetDataDone()
        {
            _isCanStart = true;
        }

        public void OnStartDownload()
        {
            // Ignored until CAN_DOWNLOAD has arrived, which also stops OnRetry from restarting
            // before then.
            if (!_isCanStart)
            {
                return;
            }

            // Counters are reset before DOWNLOAD_START so the progress text starts at zero, and
            // both error flags so a failure of this download is shown.
            DEFINESchool.isDownloadError = false;
            _isCheckDownloadError = false;
            DEFINESchool._totalPartLoaded = 0;
            DEFINESchool._totalPartNeedDownload = 0;
            DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
            DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
            _objNormal_1.SetActive(false);
            _objNormal_2.SetActive(true);
            _objSuccess.SetActive(false);
            _objFailed.SetActive(false);

            this.PostEvent(EventID.DOWNLOAD_START);
        }

        public void OnGoLearn()
        {
            // Hidden by scaling to zero rather than deactivating, so Update keeps running.
            transform.localScale = Vector3.zero;
        }

        public void OnRetry()
        {
            Debug.LogError("Re try");
            // Cleared with the error flag, so a failure of the new download is reported.
            _isCheckDownloadError = false;
            DEFINESchool.isDownloadError = false;
            DEFINESchool._totalPartLoaded = 0;
            DEFINESchool._totalPartNeedDownload = 0;
            DEFINESchool.TOTAL_FILE_DOWNLOADED = 0;
            DEFINESchool.TOTAL_FILE_NEED_DOWNLOAD = 0;
            DEFINESchool.DeleteAllSourceFolder($"{Application.persistentDataPath}/AudioClip");
            DEFINESchool.DeleteAllSourceFolder($"{Application.persistentDataPath}/GameData");
            DEFINESchool.DeleteAllSourceFolder($"{Application.persistentDataPath}/VideoGame");
            // Retry clears four folders, including GamesByPart, which success does not touch, then
            // restarts through the same _isCanStart check.
            DEFINESchool.DeleteAllSourceFolder($"{Application.persistentDataPath}/GamesByPart");
            OnStartDownload();
        }

        public void OnClose()
        {
            // Work in progress is cancelled through DataGameMapper before the panel resets and
            // deactivates.
            DataGameMapper.UseCancellationTokenSource();

            if (DEFINESchool.getNameScene().Equals(DEFINESchool.SCENE_ALL_LESSON))
            {
                LessonAndPartIdentity.partIdentity.Clear();
            }


            _objNormal_1.SetActive(true);
            _objNormal_2.SetActive(false);
            _objSuccess.SetActive(false);
            _objFailed.SetActive(false);
            _txtProgress.text = "Loading 0%";
            _imgProgress.fillAmount = 0;
            // Deactivating stops Update, but the event listeners registered in Start stay with the
            // dispatcher.
            gameObject.SetActive(false);
        }

        void Update()
        {
            // The error flag is checked first, so while it is set the network state is not looked
            // at.
            if (DEFINESchool.isDownloadError)
            {
                if (!_isCheckDownloadError)
                {
                    _isCheckDownloadError = true;
                    // Only a download in progress is failed, but the latch is set even when none
                    // is running.
                    if (_objNormal_2.activeSelf)
                    {
                        DataGameMapper.UseCancellationTokenSource();
                        Debug.LogError("download error");
                        ShowStatus(false);
                    }
                }
            }
            else
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (!_isDisconnectNetwork)
                    {
                        _isDisconnectNetwork = true;
                        if (_objNormal_2.activeSelf)
                        {
                            DataGameMapper.UseCancellationTokenSource();
                            Debug.LogError("disconnected");
                            ShowStatus(false);
                        }
                    }
                }
                else
                {
                    // Progress is redrawn only while the in-progress view is active and the
                    // network is reachable.
                    _isDisconnectNetwork = false;
                    if (_objNormal_2.activeSelf)
                    {
                        ShowProgress();
                    }
                }
            }
        }
    }
}
