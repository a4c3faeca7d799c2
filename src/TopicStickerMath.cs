/*
 * Shows one sticker topic tile in the math sticker list, with its name, icon, lock state and
 * unlocked-sticker count. A tap opens either the topic detail or the register popup. GetTopicData
 * fills the fields, works out the lock state and then draws the UI. SetIndex must therefore be
 * called first, so the lock check can see the tile's position.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class TopicStickerMath : MonoBehaviour
{
    private string urlBgTopicDetail;

    private string nameTopic;

    private int idTopic;

    [SerializeField] private TMP_Text topicNameText;
    [SerializeField] private TMP_Text stickersCount;

    [SerializeField] private GameObject mLockPanel;
    /// <summary>
    /// Position of the tile in the list. It stays -1 until SetIndex is called, which leaves the
    /// tile locked for a non-VIP user.
    /// </summary>
    private int indexInList = -1;
    private int mLevelUnlockSticker = 1;
    private int curentProfileUnlockLevel = 1;
    private bool mUnclocked;
    private int mTotalSticker;
    private int mUnlockedSticker;
    DataListStickerTopic currentTopicInfomation;


    public void GetTopicData(DataListStickerTopic dataTopic)
    {
        currentTopicInfomation = dataTopic;
        idTopic = dataTopic.id;
        nameTopic = dataTopic.name;
        urlBgTopicDetail = dataTopic.background;
        mLevelUnlockSticker = dataTopic.levelUnlock;
        this.gameObject.SetActive(true);
        GetCurrentLockedStatus();
        ShowTopicUI();
    }

    public void SetProfileUnlockLevel(int level)
    {
        curentProfileUnlockLevel = level;
    }
    public void SetIndex(int index)
    {
        indexInList = index;
    }

    public int GetTopicId()
    {
        return idTopic;
    }

    /// <summary>
    /// VIP math users see every topic unlocked; otherwise only the first tile is unlocked. Returns
    /// -1 for VIP, 0 for the first tile and 1 for locked.
    /// </summary>
    private int GetCurrentLockedStatus()
    {
        if (APIRequest.instance.IsVIPMath())
        {
            mUnclocked = true;
            return -1;
        }
        if (indexInList == 0)
        {
            mUnclocked = true;
            return 0;
        }
        mUnclocked = false;
        return 1;
    }
    private void ShowTopicUI()
    {
        if (mUnclocked)
        {
            mLockPanel.SetActive(false);           
        } else
        {
            mLockPanel.SetActive(true);
        }

        Define.LoadImage(urlBgTopicDetail, null);

        // icon2 is used instead of icon whenever it is non-empty.
        if (string.IsNullOrEmpty(currentTopicInfomation.icon2))
        {
            Define.LoadImage(currentTopicInfomation.icon, this.gameObject);
        }
        else
        {
            Define.LoadImage(currentTopicInfomation.icon2, this.gameObject);
        }
        
        topicNameText.text = nameTopic;

        // Counts the stickers the local profile has unlocked, so 3 of 10 shows "3/10". The two
        // totals are kept for the detail panel.
        int _countUnlocked = 0;
        if (currentTopicInfomation != null && currentTopicInfomation.stickers != null)
        {
            for (int i = 0; i < currentTopicInfomation.stickers.Count; i++)
            {
                if (LocalStickerProfile.Instance.IsStickerUnlocked(currentTopicInfomation.stickers[i].id))
                {
                    _countUnlocked++;
                }
            }
            stickersCount.text = _countUnlocked.ToString() + "/" + currentTopicInfomation.stickers.Count.ToString();
            mTotalSticker = currentTopicInfomation.stickers.Count;
            mUnlockedSticker = _countUnlocked;
        }
    }

    public void OnClickTopic(bool isAuto)
    {
        // A locked tile opens the register popup instead of the detail view.
        if (mUnclocked)
        {
            PanelStickerMath.instance.ShowTopicDetail(currentTopicInfomation, mUnclocked, mTotalSticker, mUnlockedSticker);
        } else
        {
            PanelStickerMath.instance.ShowRegisterMHBLPopup();
        }
    }
}
