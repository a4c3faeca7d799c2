/*
 * Story buy-VIP popup opened from a StoryDetailPanel. Start stores the Categories_Story_BuyVIP
 * source and logs a view. Init must pass the parent panel beforehand, or register only logs.
 */
using UnityEngine;

namespace IxtaNix
{
    public class RegisterMHBLFromStoryClass : MonoBehaviour
    {
        private StoryDetailPanel parentController;
        private void Start()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.Categories_Story_BuyVIP;
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_ViewPopup();        // Story | Buy Vip | Ver 2,3
        }
        public void Init(StoryDetailPanel controller)
        {
            parentController = controller;
        }
        /// <summary>
        /// Logs the click and hands navigation to the parent's GoToMHBL. The popup is then hidden
        /// by scale and destroyed after DEFINE.TIME_LOADING. Close resets the source to NONE and
        /// destroys it at once.
        /// </summary>
        public void OnClickRegister()
        {
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_CTA_MHBL_Ver1_click();      // Story | Buy Vip | Ver 2,3 >> MHBL | CTA MHBL
            parentController?.GoToMHBL();
            transform.localScale = new Vector3(0, 0, 0);
            TaskUtil.Delay(this, () => { Destroy(gameObject);}, DEFINE.TIME_LOADING);
        }
        public void OnClickClose()
        {
            DataManager.Instance.ixtaNixConfig.sourceMHBL = SOURCE_MHBL.NONE;
            Destroy(gameObject);
        }
    }
}
