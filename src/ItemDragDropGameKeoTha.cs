/*
 * Makes each answer item draggable within the canvas while the controller's CheckKeoItem allows
 * it. Pointer down clears the drop target's _onDrop flag, turns off raycast blocking on all
 * answers so the target under the pointer can receive the drop, and pulses the target. End of drag
 * or pointer up restores blocking and the target's scale, and an item that was not dropped slides
 * back to startPos.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
public class ItemDragDropGameKeoTha : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Vector3 startPos;
    private RectTransform rectransform;
    private Canvas canvas;
    private CanvasGroup canvasGroup;
    [HideInInspector]
    public int idInRound;
    private void Awake()
    {
        rectransform = GetComponent<RectTransform>();
        canvas = FindObjectOfType<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (GameKeoThaController.instance.CheckKeoItem)
        {
            canvasGroup.alpha = .6f;
            // delta is in screen pixels. Dividing by the first canvas's scale factor converts it
            // to anchored units, so at factor 2 a 10-pixel move shifts the item by 5.
            rectransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.alpha = 1f;
        foreach (Transform tran in GameKeoThaController.instance.transformAns)
        {
            tran.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        if (!PlaceDropGameKeoTha.instance._onDrop)
        {
            transform.DOLocalMove(startPos, 0.2f);
        }
        GameKeoThaController.instance.PlaceVungChon.transform.DOKill();
        GameKeoThaController.instance.PlaceVungChon.localScale = Vector3.one;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PlaceDropGameKeoTha.instance._onDrop = false;
        foreach (Transform tran in GameKeoThaController.instance.transformAns)
        {
            tran.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        GameKeoThaController.instance.PlaceVungChon.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        foreach (Transform tran in GameKeoThaController.instance.transformAns)
        {
            tran.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        // The target's pulsing is stopped on release and its scale reset, with or without a drag.
        GameKeoThaController.instance.PlaceVungChon.DOKill();
        GameKeoThaController.instance.PlaceVungChon.localScale = Vector3.one;
    }
}
