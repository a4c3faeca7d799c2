/*
 * Sticker buy-VIP popup. Start stores the Categories_Sticker_BuyVIP source and logs a view.
 * Register logs the click, waits and loads the MHBL scene after DEFINE.TIME_LOADING, leaving the
 * popup visible. Close resets the source to NONE and destroys it.
 */
using UnityEngine;

namespace IxtaNix
{
    public class RegisterMHBLFromStickerClass : MonoBehaviour
    {
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.Categories_Sticker_BuyVIP;
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_ViewPopup();       // Sticker | Buy Vip | Ver 2,3
        }
        public void OnClickRegister()
        {
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_CTA_MHBL_Ver1_click();     // Sticker | Buy Vip | Ver 2,3 >> MHBL | CTA MHBL

            WaitingCycle.WaitingForResponse();
            TaskUtil.Delay(this, () => {
                DEFINE.LoadScene(DEFINE.SCENE_MHBL);
            }, DEFINE.TIME_LOADING);
        }
        public void OnClickClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.NONE;
            Destroy(gameObject);
        }
    }
}
