/*
 * Full-sticker buy-VIP popup. Start stores the Categories_Sticker_Popup_Full source and logs a
 * view. Both OnClose and OnBuy clear CategoriesData.isShowPopupFullSticker, but only OnClose
 * resets the source. OnBuy also sets isIgnoreCheckBack, hides the popup by scale, logs the click
 * and loads the MHBL scene after DEFINE.TIME_LOADING.
 */
using UnityEngine;

namespace IxtaNix
{
    public class PopupFullStickerClass : MonoBehaviour
    {
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.Categories_Sticker_Popup_Full;
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_ViewPopup();       // Sticker | Buy Vip | Ver 2,3
        }
        public void OnClose()
        {
            CategoriesData.isShowPopupFullSticker = false;
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.NONE;
            Destroy(gameObject);
        }
        public void OnBuy()
        {
            CategoriesData.isIgnoreCheckBack = true;
            CategoriesData.isShowPopupFullSticker = false;
            transform.localScale = Vector3.zero;

            UsingFirebaseAnalytic.instance.TrackingIxtaNix_CTA_MHBL_Ver1_click();     // Categories | Buy Vip | Ver 2,3 >> MHBL | CTA MHBL

            WaitingCycle.WaitingForResponse();
            TaskUtil.Delay(this, () => {
                DEFINE.LoadScene(DEFINE.SCENE_MHBL);
            }, DEFINE.TIME_LOADING);
        }
    }
}
