/*
 * On Start, calls CategoriesData.SetNewDayValue and then GetPointNewDay through the static import;
 * both buttons only destroy the popup.
 */
using UnityEngine;
using static CategoriesData;

namespace IxtaNix
{
    public class NewDayCategoriesPanel : MonoBehaviour
    {
        private void Start()
        {
            CategoriesData.SetNewDayValue();
            GetPointNewDay();
        }
        public void OnClickPlayNow()
        {
            DestroyPopup();
        }
        public void OnClickClose()
        {
            DestroyPopup();
        }
        private void DestroyPopup()
        {
            Destroy(gameObject);
        }
    }
}
