/*
 * Flash-sale story buy-VIP popup. Start stores the story flash-sale source and logs a view through
 * Flashsale. Init supplies the parent StoryDetailPanel. Register logs the click and calls the
 * parent's GoToMHBL, which is skipped when Init was never called, then hides the popup and
 * destroys it after DEFINE.TIME_LOADING.
 */
using UnityEngine;

namespace IxtaNix
{
    public class RegisterMHBLFromStoryClassFlashSale : MonoBehaviour
    {
        private StoryDetailPanel parentController;
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.Categories_Story_BuyVIP_FS;
            Flashsale.TrackingIxtaNix_ViewPopup();        // Flashsale | Story | Buy VIP | Ver 2,3
        }
        public void Init(StoryDetailPanel controller)
        {
            parentController = controller;
        }
        public void OnClickRegister()
        {
            Flashsale.TrackingIxtaNix_CTA_MHBL_Ver1_click();      // Flashsale | Story | Buy VIP | Ver 2,3 >> MHBL FS | CTA MHBL FS
            parentController?.GoToMHBL();
            transform.localScale = new Vector3(0, 0, 0);
            TaskUtil.Delay(this, () => { Destroy(gameObject); }, DEFINE.TIME_LOADING);
        }
        /// <summary>
        /// Resets only the flash-sale source, leaving the plain sourceMHBL untouched.
        /// </summary>
        public void OnClickClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBLFlashSale = SOURCE_MHBL_FLASHSALE.NONE;
            Destroy(gameObject);
        }
    }
}
