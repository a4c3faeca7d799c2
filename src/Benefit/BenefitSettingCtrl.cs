/*
 * Footer banner button handler. It tags the benefit source, records a click and stores the
 * inspector-set source scene so the success popup can return there. It then shows a waiting
 * indicator over canvasPopup and loads the benefit scene 0.5 s later.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Benefit
{
    public class BenefitSettingCtrl : MonoBehaviour
    {
        public BenefitClass.BENEFIT_SOURCE_SCENE source;

        [SerializeField] private Transform canvasPopup;

        public void OnRegister()
        {
            BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.BannerFooter;
            BenefitClass.TrackingBenifit_Click();

            BenefitClass.sourceSceen = source;
            WaitingCycle.WaitingForResponse(canvasPopup);
            TaskUtil.Delay(this, () =>
            {
                Define.loadScene(Define.SCENE_MHBL_BENEFIT);
            }, 0.5f);
            
        }
    }
}
