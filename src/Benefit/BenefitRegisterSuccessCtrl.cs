/*
 * Handles the benefit success popup. On enable it records a view for the success popup, saves
 * today's short date string in PlayerPrefs, and calls OnClose after five seconds. OnClose shows a
 * waiting indicator. Half a second later it resets the shared benefit state and loads the scene
 * that started the flow. Any other source scene loads nothing.
 */
using UnityEngine;

namespace Benefit
{
    public class BenefitRegisterSuccessCtrl : MonoBehaviour
    {
        private void OnEnable()
        {
            TrackingView();
            // Invoke looks up the method by name, so renaming OnClose silently stops the automatic
            // close.
            Invoke("OnClose", 5);
        }
        private void TrackingView()
        {
            BenefitClass.source = BenefitClass.BENEFIT_SOUCRE.PopupSuccess;
            BenefitClass.TrackingBenifit_View();
            
            // ToShortDateString depends on the device culture, so the stored text changes format
            // with locale settings.
            string today = System.DateTime.Now.ToShortDateString();
            PlayerPrefs.SetString(BenefitClass.KEY_TIME_SHOW_POPUP_BENEFIT, today);
        }
        public void OnClose()
        {
            WaitingCycle.WaitingForResponse(null);
            TaskUtil.Delay(this, () =>
            {
                switch (BenefitClass.sourceSceen)
                {
                    case BenefitClass.BENEFIT_SOURCE_SCENE.HOME_ENGLISH:
                        {
                            BenefitClass.Reset();
                            Define.loadScene(Define.SCENE_HOME);
                            break;
                        }
                    case BenefitClass.BENEFIT_SOURCE_SCENE.HOME_MATH:
                        {
                            BenefitClass.Reset();
                            Define.loadScene(DataManager.Instance.getMathLevelCurrent());
                            break;
                        }
                    default: break;
                }
            }, 0.5f);
        }
    }
}
