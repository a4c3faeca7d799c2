/*
 * Flash-sale supermarket buy-VIP popup. Start stores the supermarket flash-sale source and logs a
 * view through Flashsale. OnClose resets it and destroys the popup. OnBuy hides the popup, logs
 * the click, waits and loads the flash-sale MHBL scene after DEFINE.TIME_LOADING.
 */
using UnityEngine;

namespace IxtaNix
{
    public class SuperMarketBuyVipPanelFlashSale : MonoBehaviour
    {
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.Categories_Supermarket_BuyVip_FS;
            Flashsale.TrackingIxtaNix_ViewPopup();     //Flashsale | Supermarket | Buy VIP | Ver 2,3
        }
        public void OnClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.NONE;
            Destroy(gameObject);
        }
        public void OnBuy()
        {
            transform.localScale = Vector3.zero;
            Flashsale.TrackingIxtaNix_CTA_MHBL_Ver1_click();
            WaitingCycle.WaitingForResponse();
            TaskUtil.Delay(this, () => {
                DEFINE.LoadScene(DEFINE.SCENE_MHBL_FLASHSALE);
            }, DEFINE.TIME_LOADING);
        }
    }
}
