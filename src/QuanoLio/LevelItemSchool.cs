/*
 * Shows one level card. ShowData stores the LevelData, writes its vocabulary and song text, sets
 * the lock and current markers, and hides the line graphic outside the Vietnam version. A click
 * posts LEVEL_CLICK_ITEM with the card's data unless the lock marker is active;
 * LevelControllerSchool handles that event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuanoLio
{
    public class LevelItemSchool : MonoBehaviour
    {
        [SerializeField] private GameObject _objLock;
        [SerializeField] private GameObject _objCurrent;
        [SerializeField] private GameObject _objNow;
        // TẠO RIÊNG DẠNG LINE
        [SerializeField] private GameObject _objLine;
        [SerializeField] private TMP_Text _txtVocab;
        [SerializeField] private TMP_Text _txtCourse;
        public LevelData _levelInfo;


        public void ShowData(LevelData _info)
        {
            _levelInfo = _info;
            _txtVocab.text = _info._vocabulary;
            _txtCourse.text = _info._song;
            ShowLock();
            ShowCurrent();
            // TẠO RIÊNG DẠNG LINE
            if (!Define.isVietNamVersion())
            {
                _objLine.SetActive(false);
            }
        }

        void ShowLock()
        {
            if (APIRequest.instance.profileUser.data != null)
            {
                // A level is locked when its _levelId is above the newest available id; without
                // profile data the limit is ID_LEVEL_DEFAULT. _objNow follows the same test as
                // _objLock.
                _objLock.SetActive(_levelInfo._levelId > DEFINESchool.getLevelIdNewAvailable());
                _objNow.SetActive(_levelInfo._levelId > DEFINESchool.getLevelIdNewAvailable());
            }
            else
            {
                _objLock.SetActive(_levelInfo._levelId > DEFINESchool.ID_LEVEL_DEFAULT);
                _objNow.SetActive(_levelInfo._levelId > DEFINESchool.ID_LEVEL_DEFAULT);
            }
        }

        void ShowCurrent()
        {
            // The card is marked current when its _id equals the level stored in DataManager.
            _objCurrent.SetActive(DataManager.Instance.jalnenixKeyInt.level == _levelInfo._id);
        }

        public void OnClickLevel()
        {
            // Click gating reads _objLock's own active state, so it follows whatever ShowLock last
            // set.
            if(_objLock.activeSelf)
            {
                return;
            }
            this.PostEvent(EventID.LEVEL_CLICK_ITEM, _levelInfo);
        }
    }
}
