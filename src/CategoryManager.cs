using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The categories screen: a button for each category type the server lists (1 videos, 2 stories),
/// fetched when it starts; a button opens that type's lists in the detail panel.
/// </summary>
public class CategoryManager : MonoBehaviour
{
    public static CategoryManager Instance;

    private const int TYPE_VIDEO = 1;
    private const int TYPE_STORY = 2;

    [SerializeField] private GameObject btnVideo;
    [SerializeField] private GameObject btnStory;
    [SerializeField] private CategoryControllerByType categoryDetail;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StartCoroutine(APIRequest.instance.ApiGetCategories(_isDone => CheckShowButton()));
    }

    public void CheckShowButton()
    {
        btnVideo.SetActive(APIRequest.instance.IsCategoryTypeExist(TYPE_VIDEO));
        btnStory.SetActive(APIRequest.instance.IsCategoryTypeExist(TYPE_STORY));
    }

    public void OnClickCategory(int type)
    {
        btnVideo.SetActive(false);
        btnStory.SetActive(false);
        CategoryTabRecentPlay.categoryType = type;
        categoryDetail.gameObject.SetActive(true);
        categoryDetail.InitItem(type, APIRequest.instance.dataCategories.data.FindIndex(x => x.categoryType == type));
        categoryDetail.SetItemStatusInLocal();
    }
}

/// <summary>The category type open on the categories screen; -1 when none is.</summary>
public class CategoryTabRecentPlay
{
    public static int categoryType = -1;
}

/// <summary>The ids of the category steps completed on this device.</summary>
public class CategoryPointData
{
    public static List<int> idStepCompleted = new List<int>();
}
