/*
 * Drives the school level picker. Start registers the LEVEL_CLICK_ITEM listener and then loads the
 * data. When APIRequest.instance.dataHome is null it requests the level list by coroutine and
 * fills the slots in the callback; otherwise it fills them right away. Each LevelItemSchool slot
 * gets a LevelData built from the dataHome entry at the same index. Picking a level different from
 * the current one deletes the local content folders, stores the new level in DataManager and
 * PlayerPrefs, and loads the home scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cysharp.Threading.Tasks;
using System.Threading;

namespace QuanoLio
{
    /// <summary>
    /// Per-level values copied from dataHome. ShowData does not set _isLock, so it stays false and
    /// locking is enforced by LevelItemSchool.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public int _id;
        public int _levelId;
        public string _vocabulary;
        public string _sentense;
        public string _song;
        public string _description;
        public bool _isLock;
    }

    public class LevelControllerSchool : MonoBehaviour
    {
        [SerializeField] private GameObject _loading;
        [SerializeField] private Transform _transParent;
        [SerializeField] private Transform _canvasPopup;
        [SerializeField] private GameObject _panelConnectBGV;
        [SerializeField] private GameObject _panelNetworkError;
        [SerializeField] private VerticalLayoutGroup _verticalGroup;
        /// <summary>
        /// Level slots placed in the scene; their count caps how many levels can be shown.
        /// </summary>
        public List<LevelItemSchool> _level;
        [SerializeField] private AudioSource _source;
        // Start is called before the first frame update
        void Start()
        {
            RegisterEvent();
            InitData();
        }

        private void InitData()
        {
            // Makes a portrait 9:16 window at full display height. A 1080-pixel display gives 1080
            // * 9 / 16 = 607 in integer math.
            Screen.SetResolution(Display.main.systemHeight*9/16, Display.main.systemHeight,false);
            _verticalGroup.padding.bottom = 100;
            // The loading overlay stays up until ShowData finishes or the request fails.
            ShowLoading(true, 0).Forget();
            if (APIRequest.instance.dataHome == null)   
            {
                StartCoroutine(APIRequest.instance.ApiGetListLevelSchool(CallbackListLevel));
            }
            else
            {
                ShowData().Forget();
                _source.Play();
            }
        }

        private void ShowPanelNetworkError()
        {
            _panelNetworkError.SetActive(true);
        }

        async UniTaskVoid ShowData()
        {
            await UniTask.Delay(0, false, PlayerLoopTiming.Update, new CancellationToken());
            // Iterates the scene's item slots, not the API data; a slot with no level in the data
            // is hidden.
            for (int i = 0; i < _level.Count; i++)
            {
                // With six slots and four levels, slots 4 and 5 are hidden and skipped.
                _level[i].gameObject.SetActive(i < APIRequest.instance.dataHome.data.Count);
                if (i >= APIRequest.instance.dataHome.data.Count) continue;
                var _tempItem = new LevelData();
                {
                    // The fields cross over: _id takes the API's levelId, which is compared with
                    // DataManager's level, and _levelId takes the API's id, which is compared with
                    // the available level ids.
                    _tempItem._id = APIRequest.instance.dataHome.data[i].levelId;
                    _tempItem._levelId = APIRequest.instance.dataHome.data[i].id;
                    _tempItem._description = APIRequest.instance.dataHome.data[i].description;
                    _tempItem._vocabulary = APIRequest.instance.dataHome.data[i].vocabulary;
                    _tempItem._sentense = APIRequest.instance.dataHome.data[i].spSentences;
                    _tempItem._song = APIRequest.instance.dataHome.data[i].song;
                }
                _level[i].ShowData(_tempItem);
            }
            ShowLoading(false, 0).Forget();
        }

        private void RegisterEvent()
        {
            // The parameter is cast to LevelData; LevelItemSchool.OnClickLevel posts it.
            this.RegisterListener(EventID.LEVEL_CLICK_ITEM, (param) =>
            {
                OnClickLevel((LevelData)param);
            });
        }

        private void OnClickLevel(LevelData _info)
        {
            if (_info._isLock)
            {
                return;
            }
            // Cached content is cleared only when the level changes, so picking the current level
            // keeps the downloaded files.
            if (DataManager.Instance.getLevel() != _info._id)
            {
                // Xóa file
                DEFINESchool.DeleteAllSourceFolder(DEFINESchool.PATH_LOCAL);
                var pathAudioClip = $"{Application.persistentDataPath}/AudioClip";
                var pathGameData = $"{Application.persistentDataPath}/GameData";
                var pathVideGame = $"{Application.persistentDataPath}/VideoGame";
                var pathGamesByPart = $"{Application.persistentDataPath}/GamesByPart";
                DEFINESchool.DeleteAllSourceFolder(pathAudioClip);
                DEFINESchool.DeleteAllSourceFolder(pathGameData);
                DEFINESchool.DeleteAllSourceFolder(pathVideGame);
                DEFINESchool.DeleteAllSourceFolder(pathGamesByPart);
            }
            DataManager.Instance.jalnenixKeyInt.level = _info._id;
            DataManager.Instance.jalnenixKeyInt.idLevel = _info._levelId;
            // Stores _levelId under the PlayerPrefs key "LevelId".
            PlayerPrefs.SetInt("LevelId", _info._levelId);
            DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        }
        public void OnClickBack()
        {
            DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
        }

        /// <summary>
        /// Waits _delayTime milliseconds, then sets the overlay's visibility.
        /// </summary>
        async UniTaskVoid ShowLoading(bool _isShow, int _delayTime = 0)
        {
            await UniTask.Delay(_delayTime, false, PlayerLoopTiming.Update, new CancellationToken());
            _loading.SetActive(_isShow);
        }

        /// <summary>
        /// Success starts the music and fills the slots. Failure hides the loading overlay and
        /// shows the network error panel.
        /// </summary>
        private void CallbackListLevel(bool _isDone)
        {
            if (_isDone)
            {
                _source.Play();
                ShowData().Forget();
            }
            else
            {
                ShowLoading(false, 0).Forget();
                ShowPanelNetworkError();
            }
        }
    }
}
