/*
 * On Start it requests the sticker topics and, only when the request succeeds, clones
 * topicTemplate under topicContent once per topic, giving each clone its list position and its
 * data. The detail panel, the register pop-up and the pop-up canvas are reached through public
 * methods, and the static instance set in Awake lets other code call them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The maths sticker album: a tile for each sticker topic from the server; an open topic shows its
/// detail, a locked one the register pop-up (the free user's age gate).
/// </summary>
public class PanelStickerMath : MonoBehaviour
{
    /// <summary>
    /// Holds the last panel whose Awake ran.
    /// </summary>
    public static PanelStickerMath instance;

    [SerializeField] private TopicStickerMath topicTemplate;
    [SerializeField] private Transform topicContent;
    [SerializeField] private Transform canvasPopup;
    [SerializeField] private GameObject registerPopup;
    [SerializeField] private GameObject topicDetail;
    [SerializeField] private Image detailBackground;
    [SerializeField] private TMP_Text detailName;
    [SerializeField] private TMP_Text detailCount;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(APIRequest.instance.ApiGetStickerTopic(ok =>
        {
            if (ok) ShowTopics(APIRequest.instance.dataListStickerTopic);
        }));
    }

    private void ShowTopics(List<DataListStickerTopic> topics)
    {
        for (int i = 0; i < topics.Count; i++)
        {
            TopicStickerMath topic = Instantiate(topicTemplate, topicContent);
            topic.SetIndex(i);
            topic.GetTopicData(topics[i]);
        }
    }

    public Transform GetCanvasPopupTransform()
    {
        return canvasPopup;
    }

    public void ShowTopicDetail(DataListStickerTopic topic, bool unlocked, int totalStickers, int unlockedStickers)
    {
        topicDetail.SetActive(true);
        detailName.text = topic.name;
        // Shown as unlocked over total, so 3 unlocked of 10 stickers reads "3/10".
        detailCount.text = unlockedStickers + "/" + totalStickers;
        Define.LoadImage(topic.background, detailBackground.gameObject);
    }

    public void ShowRegisterMHBLPopup()
    {
        registerPopup.SetActive(true);
    }
}
