/*
 * Flash-sale sticker buy-VIP popup. Start stores the sticker flash-sale source and logs a view
 * through Flashsale. Register logs the click, waits and loads the flash-sale MHBL scene after
 * DEFINE.TIME_LOADING. Close resets the source and destroys the popup.
 */
using UnityEngine;

namespace IxtaNix
{
    public class RegisterMHBLFromStickerClassFlashSale : MonoBehaviour
    {
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.Categories_Sticker_BuyVIP_FS;
            Flashsale.TrackingIxtaNix_ViewPopup();       // Flashsale | Sticker | Buy VIP | Ver 2,3
        }
        public void OnClickRegister()
        {
            Flashsale.TrackingIxtaNix_CTA_MHBL_Ver1_click();
            WaitingCycle.WaitingForResponse();
            TaskUtil.Delay(this, () => {
                DEFINE.LoadScene(DEFINE.SCENE_MHBL_FLASHSALE);
            }, DEFINE.TIME_LOADING);
        }
        public void OnClickClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.NONE;
            Destroy(gameObject);
        }
    }
}
