/*
 * Serves as the drop target of the drag game: each drop resets the scale and kills the tween of
 * GameKeoThaController's selection area. The dragged item counts as correct when its first child's
 * Text reads "true" in any letter case. A correct drop snaps the item onto this target, hides its
 * image, restarts the correct-answer sound coroutine and sets _onDrop; a wrong drop restarts the
 * wrong-answer coroutine.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class PlaceDropGameKeoTha : MonoBehaviour, IDropHandler
{
	public static PlaceDropGameKeoTha instance;

	[HideInInspector]
	public bool _onDrop = false;

	private void Awake ()
	{
		// Each Awake overwrites the static, so it refers to the last target that woke.
		instance = this;
	}

	public void OnDrop (PointerEventData eventData)
	{
		GameKeoThaController.instance.LopPhu.SetActive (true);
		GameKeoThaController.instance.PlaceVungChon.localScale = new Vector3 (1f, 1f, 1f);
		DOTween.Kill (GameKeoThaController.instance.PlaceVungChon.transform);

		// idInRound is handed to whichever sound coroutine runs below.
		int id = eventData.pointerDrag.gameObject.GetComponent<ItemDragDropGameKeoTha> ().idInRound;

		if (eventData.pointerDrag != null && eventData.pointerDrag.gameObject.transform.GetChild (0).GetComponent<Text> ().text.ToLower () == "true") {
			eventData.pointerDrag.GetComponent<RectTransform> ().anchoredPosition = GetComponent<RectTransform> ().anchoredPosition;
			eventData.pointerDrag.GetComponent<Image> ().enabled = false;
			// The sound coroutines run on this component, so the earlier handle is stopped here
			// before a new one starts and only one plays at a time.
			if (GameKeoThaController.instance.cortinTrueSound != null) {
				StopCoroutine (GameKeoThaController.instance.cortinTrueSound);
			}
			GameKeoThaController.instance.cortinTrueSound = StartCoroutine (GameKeoThaController.instance.SoundTrue (GameKeoThaController.instance.cauHoiHienTai, id));
			_onDrop = true;
		} else {
			if (GameKeoThaController.instance.cortinFalseSound != null) {
				StopCoroutine (GameKeoThaController.instance.cortinFalseSound);
			}
			GameKeoThaController.instance.cortinFalseSound = StartCoroutine (GameKeoThaController.instance.SoundFalse (GameKeoThaController.instance.cauHoiHienTai, id));
			// A wrong drop sets the half-score flag; the next question clears it.
			GameKeoThaController.instance.checkNuaDiem = true;
		}
	}
}
