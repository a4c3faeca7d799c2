/*
 * After a quarter-second delay, sets this RectTransform's anchored Z to zero and keeps X and Y.
 */
using UnityEngine;

public class ZPositionReset : MonoBehaviour
{
	void Start()
	{
		Invoke("ResetZPosition", 0.25f);
	}

	void ResetZPosition()
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.anchoredPosition3D = new Vector3(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y, 0);
	}
}
