using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One video or story tile of a category list: thumbnail, name, the length of a video, and a
/// status sprite that turns to the completed one.
/// </summary>
public class CategoryItem : MonoBehaviour
{
    public int categoryId;
    // -1 until the tile is filled; such tiles get no completed mark.
    public int id = -1;
    public string urlImg;
    public string itemName;
    public int ctgType;
    public int ctgStatus;
    public int duration;

    [SerializeField] private Image thumbnail;
    [SerializeField] private TMP_Text textName;
    [SerializeField] private TMP_Text textDuration;
    [SerializeField] private Image imgStatus;
    [SerializeField] private Sprite spriteNotCompleted;
    [SerializeField] private Sprite spriteCompleted;

    public void FillData()
    {
        textName.text = itemName;
        // Only videos (type 1) carry a duration.
        textDuration.gameObject.SetActive(ctgType == 1);
        textDuration.text = duration.ToString();
        imgStatus.sprite = spriteNotCompleted;
        Define.LoadImage(urlImg, thumbnail.gameObject);
    }

    public void ChangeSpriteStatus()
    {
        imgStatus.sprite = spriteCompleted;
    }
}
