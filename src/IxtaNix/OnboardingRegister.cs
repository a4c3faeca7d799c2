/*
 * Shows or hides the register panel and clears the phone input each time. Back steps from OTP to
 * phone entry and posts the go-learn guide event; otherwise it closes register and shows the trial
 * guide.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IxtaNix
{
    public class OnboardingRegister : MonoBehaviour
    {
        [SerializeField] TopController top;
        [SerializeField] TrialPhoneInputValidateController phoneInput;

        public void ShowHidePanel(bool isShow = false)
        {
            this.gameObject.SetActive(isShow);
            // Input is cleared on both show and hide.
            phoneInput.ClearInput();
        }

        public void OnClickBack()
        {
            if (phoneInput.HideOTPOnBack())
            {
                this.PostEvent(EventID.ONBOARDING_GUILDING_GO_LEARN, true);
                top?.ResetTop();
            }
            else
            {
                this.PostEvent(EventID.ONBOARDING_SHOW_REGISTER, false);
                this.PostEvent(EventID.ONBOARDING_GUILDING_TRIAL_LEARN, true);
            }
        }
    }
}
