/*
 * Deactivates its own GameObject timeAlive seconds after every enable.
 */
using UnityEngine;

namespace IxtaNix
{
    public class AutoHideTimer : MonoBehaviour
    {
        [SerializeField]
        private float timeAlive;
        private void OnEnable()
        {
            // Invoke finds the method by its name string, so renaming DisableObject stops the
            // hide.
            Invoke("DisableObject", timeAlive);
        }
        private void DisableObject()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
