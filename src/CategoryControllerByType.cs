/*
 * Shows a category's first two groups as two horizontal lists, each paged six items at a time.
 * Awake builds one fixed pool of six item objects per list. InitItem hides old items and fills
 * page 1 of each list from APIRequest's category data, and the next and previous handlers clear a
 * pool and fill the adjacent page. TakeAPageByList slices the current page, and
 * SetStatusNextPrevButton shows the arrows that fit it.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CategoryControllerByType : MonoBehaviour
{
    /// <summary>
    /// The pool size equals pageSize, and Take(pageSize) returns at most six items, so a page never
    /// needs more objects than the pool holds.
    /// </summary>
    readonly int pageSize = 6;

    // Page of each list
    private int currentPage1stList = 1;
    private int currentPage2ndList = 1;

    /// <summary>
    /// The type passed to InitItem; a value of 1 makes items also copy their duration.
    /// </summary>
    private int categoryType;

    public List<ScrollRect> listChildScrollHor;
    public GameObject itemVideoAndStory;
    public GameObject contentReal1st, contentReal2nd;
    public GameObject itemNext1st, itemPrevious1st;
    public GameObject itemNext2nd, itemPrevious2nd;

    List<GameObject> itemPool1st;
    List<GameObject> itemPool2nd;
    /// <summary>
    /// Groups of the category chosen in InitItem; the next and previous handlers read entries 0 and
    /// 1 from it.
    /// </summary>
    List<CategoryTypeGroup> listTypeGroup;

    void Awake()
    {
        // Create pool 1 with one page of items
        itemPool1st = new List<GameObject>();
        // Pool items are created inactive under the content objects and are only activated when a
        // page fills them.
        for (int i = 0; i < pageSize; i++)
        {
            var item = Instantiate(itemVideoAndStory, contentReal1st.transform);
            itemPool1st.Add(item);
            item.SetActive(false);
        }

        // Create pool 2 with one page of items
        itemPool2nd = new List<GameObject>();
        for (int i = 0; i < pageSize; i++)
        {
            var item = Instantiate(itemVideoAndStory, contentReal2nd.transform);
            itemPool2nd.Add(item);
            item.SetActive(false);
        }
    }

    public void InitItem(int type, int index)
    {
        ClearOldItems();
        SetItemToShow(type, index);
    }
    void SetItemToShow(int type, int index)
    {
        // Only the first two groups are shown; groups with no items have their list hidden.
        listTypeGroup = APIRequest.instance.dataCategories.data[index].items;
        // Every list is hidden first, so a list stays hidden when its group is missing or empty.
        listChildScrollHor.ForEach(list => list.gameObject.SetActive(false));
        categoryType = type;

        // Set 1st list
        if (listTypeGroup.Count > 0)
        {
            if (listTypeGroup[0].items.Count > 0)
            {
                listChildScrollHor[0].gameObject.SetActive(true);
                listChildScrollHor[0].transform.GetChild(0).GetComponent<TMP_Text>().text = listTypeGroup[0].categoryName;
                Set1stListItemsToShow(listTypeGroup[0], 1);
            }
        }

        // Set 2nd list
        if (listTypeGroup.Count > 1)
        {
            if (listTypeGroup[1].items.Count > 0)
            {
                listChildScrollHor[1].gameObject.SetActive(true);
                listChildScrollHor[1].transform.GetChild(0).GetComponent<TMP_Text>().text = listTypeGroup[1].categoryName;
                Set2ndListItemsToShow(listTypeGroup[1], 1);
            }
        }
    }

    void Set1stListItemsToShow(CategoryTypeGroup group1st, int curPage1stList)
    {
        if (group1st.items.Count > 0)
        {
            // The page number is stored before slicing because TakeAPageByList reads it from the
            // field, not from a parameter.
            this.currentPage1stList = curPage1stList;
            var currentItemList = TakeAPageByList(0, group1st.items);
            CategoryItem itemInfo;
            // Only as many pool items as the page holds are activated. For example, a last page of
            // 2 items fills pool slots 0 and 1, and the caller has already hidden the rest.
            for (int i = 0; i < currentItemList.Count; i++)
            {
                var item = itemPool1st[i];

                itemInfo = item.GetComponent<CategoryItem>();
                itemInfo.categoryId = group1st.categoryId;
                itemInfo.id = currentItemList[i].id;
                itemInfo.urlImg = currentItemList[i].thumbnailPath;
                itemInfo.itemName = currentItemList[i].name;
                itemInfo.ctgType = categoryType;
                itemInfo.ctgStatus = currentItemList[i].status;
                if (categoryType == 1)
                {
                    itemInfo.duration = currentItemList[i].duration;
                }
                item.SetActive(true);
                itemInfo.FillData();
            }
            // Rebuilding the layout now lets the scroll position be reset against the new content
            // width in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(listChildScrollHor[0].content);
            listChildScrollHor[0].horizontalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Works like the first-list filler but uses pool 2, list 1 and currentPage2ndList.
    /// </summary>
    void Set2ndListItemsToShow(CategoryTypeGroup group2nd, int curPage2ndList)
    {
        if (group2nd.items.Count > 0)
        {
            this.currentPage2ndList = curPage2ndList;
            var currentItemList = TakeAPageByList(1, group2nd.items);
            CategoryItem itemInfo;
            for (int i = 0; i < currentItemList.Count; i++)
            {
                var item = itemPool2nd[i];

                itemInfo = item.GetComponent<CategoryItem>();
                itemInfo.categoryId = group2nd.categoryId;
                itemInfo.id = currentItemList[i].id;
                itemInfo.urlImg = currentItemList[i].thumbnailPath;
                itemInfo.itemName = currentItemList[i].name;
                itemInfo.ctgType = categoryType;
                itemInfo.ctgStatus = currentItemList[i].status;
                if (categoryType == 1)
                {
                    itemInfo.duration = currentItemList[i].duration;
                }
                item.SetActive(true);
                itemInfo.FillData();
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(listChildScrollHor[1].content);
            listChildScrollHor[1].horizontalNormalizedPosition = 0;
        }
    }
    /// <summary>
    /// Returns one page of list 0 or 1, using that list's stored page. For example, 14 items on
    /// page 3 skip 6 × 2 = 12 and take 2. A page past the end returns an empty list and leaves the
    /// arrows as they were.
    /// </summary>
    private List<CategoryChildItem> TakeAPageByList(int listType, List<CategoryChildItem> inputList)
    {
        int totalItem = inputList.Count;
        int curPage = listType == 0 ? currentPage1stList : currentPage2ndList;
        int skipValue = (pageSize * (curPage - 1));

        if (skipValue < totalItem)
        {
            SetStatusNextPrevButton(listType, inputList);
            return inputList.Skip(skipValue).Take(pageSize).ToList();
        }
        else
        {
            return new List<CategoryChildItem>();
        }
    }

    void SetStatusNextPrevButton(int listType, List<CategoryChildItem> inputList)
    {
        // For example, 14 items give ceil(14/6) = 3 pages: page 1 shows only next, page 2 shows
        // both and page 3 shows only previous; a single page hides both.
        int totalPage = Mathf.CeilToInt((float)inputList.Count / (float)pageSize);
        if (listType == 0)
        {
            if (totalPage > 1)
            {
                if (currentPage1stList == 1)
                {
                    itemNext1st.SetActive(true);
                    itemPrevious1st.SetActive(false);
                }
                else
                {
                    if (currentPage1stList == totalPage)
                    {
                        itemNext1st.SetActive(false);
                        itemPrevious1st.SetActive(true);
                    }
                    else
                    {
                        itemNext1st.SetActive(true);
                        itemPrevious1st.SetActive(true);
                    }
                }
            }
            else
            {
                itemNext1st.SetActive(false);
                itemPrevious1st.SetActive(false);
            }
        }
        else
        {
            if (totalPage > 1)
            {
                if (currentPage2ndList == 1)
                {
                    itemNext2nd.SetActive(true);
                    itemPrevious2nd.SetActive(false);
                }
                else
                {
                    if (currentPage2ndList == totalPage)
                    {
                        itemNext2nd.SetActive(false);
                        itemPrevious2nd.SetActive(true);
                    }
                    else
                    {
                        itemNext2nd.SetActive(true);
                        itemPrevious2nd.SetActive(true);
                    }
                }
            }
            else
            {
                itemNext2nd.SetActive(false);
                itemPrevious2nd.SetActive(false);
            }
        }
    }

    void ClearOldItems()
    {
        // Every child of both content objects is hidden, not only the pool items.
        if (contentReal1st.transform.childCount > 0)
        {
            foreach (Transform item in contentReal1st.transform)
            {
                item.gameObject.SetActive(false);
            }
        }
        if (contentReal2nd.transform.childCount > 0)
        {
            foreach (Transform item in contentReal2nd.transform)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    void Clear1stPool()
    {
        foreach (var item in itemPool1st)
        {
            item.SetActive(false);
        }
    }

    void Clear2ndPool()
    {
        foreach (var item in itemPool2nd)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Hidden pool items are checked too, since the loop covers all content children whatever their
    /// active state.
    /// </summary>
    public void SetItemStatusInLocal()
    {
        foreach (var itemList in listChildScrollHor)
        {
            if (itemList.content.childCount > 0)
            {
                foreach (Transform item in itemList.content.transform)
                {
                    int idStep = item.GetComponent<CategoryItem>().id;
                    // An id of -1 is skipped, and each child must carry a CategoryItem.
                    if (idStep != -1 && CategoryPointData.idStepCompleted.Exists(x => x == idStep))
                    {
                        item.GetComponent<CategoryItem>().ChangeSpriteStatus();
                    }
                }
            }
        }
    }

    public void OnClickNext_1st(bool isNext)
    {
        // The pool is hidden first because the new page may have fewer items than the old one.
        Clear1stPool();
        if (isNext)
        {
            // The arrows appear only when another page exists, so through the UI the page stays
            // between 1 and the page count.
            Set1stListItemsToShow(listTypeGroup[0], currentPage1stList + 1);
        }
        else
        {
            Set1stListItemsToShow(listTypeGroup[0], currentPage1stList - 1);
        }
    }
    public void OnClickNext_2nd(bool isNext)
    {
        Clear2ndPool();
        if (isNext)
        {
            Set2ndListItemsToShow(listTypeGroup[1], currentPage2ndList + 1);
        }
        else
        {
            Set2ndListItemsToShow(listTypeGroup[1], currentPage2ndList - 1);
        }
    }

    public void OnClickBackBtn()
    {
        // Leaving resets the static recent-play category type to -1, records a back count, and
        // hides this panel rather than destroying it, so its pools remain.
        CategoryTabRecentPlay.categoryType = -1;
        DataManager.Instance.jalnenixCategoryConfig.addCountBackCategory(false);
        CategoryManager.Instance.CheckShowButton();
        gameObject.SetActive(false);
    }
}
