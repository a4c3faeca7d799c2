/*
 * Enables the background Image only while this object's renderer is visible to some camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisibleBackground : MonoBehaviour
{
    [SerializeField] private Image backGround;
    private void OnBecameInvisible()
    {
        backGround.enabled = false;
    }
    private void OnBecameVisible()
    {
        backGround.enabled = true;
    }
}
