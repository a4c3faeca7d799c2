/*
 * Categories buy-VIP popup. Start stores the Categories_BuyVip source in the shared ixtaNixConfig
 * and logs a view. OnClose resets the source to NONE and destroys the popup. OnBuy hides it, logs
 * the click, calls WaitingCycle.WaitingForResponse and loads the MHBL scene after
 * DEFINE.TIME_LOADING.
 */
using UnityEngine;

namespace IxtaNix
{
    public class CategoriesBuyVipPanel : MonoBehaviour
    {
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.Categories_BuyVip;
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_ViewPopup();       // Categories | Buy Vip | Ver 2,3
        }
        public void OnClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.NONE;
            Destroy(gameObject);
        }
        public void OnBuy()
        {
            // The popup is hidden by scale rather than destroyed, because this component is handed
            // to TaskUtil.Delay below.
            transform.localScale = Vector3.zero;
            CategoriesData.isIgnoreCheckBack = true;

            UsingFirebaseAnalytic.instance.TrackingIxtaNix_CTA_MHBL_Ver1_click();     // Categories | Buy Vip | Ver 2,3 >> MHBL | CTA MHBL

            WaitingCycle.WaitingForResponse();
            TaskUtil.Delay(this, () => {
                DEFINE.LoadScene(DEFINE.SCENE_MHBL);
            }, DEFINE.TIME_LOADING);
        }
    }
}
