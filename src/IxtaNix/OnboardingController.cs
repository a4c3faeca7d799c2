/*
 * Starts onboarding by creating a new user when a connection exists. It then posts events that
 * show or hide the register and login panels, according to the _isNewOnboarding flag. Start runs
 * this automatically only when the flag is true; otherwise panels call ShowRegister.
 */
using UnityEngine;

namespace IxtaNix
{

    public class OnboardingController : MonoBehaviour
    {
        void Start()
        {
            // When the flag is false, nothing happens until a panel calls ShowRegister.
            if (DataManager.Instance.quanoLioConfig._isNewOnboarding == true)
            {
                ShowRegister();
            }
        }
        
        public void ShowRegister()
        {
            if (CheckInternetConnection.CheckConnectionNow())
            {
                CreateNewUser();
            }
            else
            {
                // Offline, no request is made; listeners of this event present the error.
                this.PostEvent(EventID.ONBOARDING_NETWORK_ERROR);
            }
        }

        private void CreateNewUser()
        {
            // The spinner covers the request until its callback hides it.
            WaitingCycle.WaitingForResponse();
            StartCoroutine(APIRequest.instance.ApiCreateNewUser(CallbackCreateNewUser));
        }

        /// <summary>
        /// A false result produces no UI change beyond hiding the spinner.
        /// </summary>
        private void CallbackCreateNewUser(bool result)
        {
            WaitingCycle.HideCycle();
            if (result == true)
            {
                // The old flow shows register and logs the free-trial analytics event. The new
                // flow shows login instead.
                if (DataManager.Instance.quanoLioConfig._isNewOnboarding == false)
                {
                    this.PostEvent(EventID.ONBOARDING_SHOW_REGISTER, true);
                    this.PostEvent(EventID.ONBOARDING_SHOW_LOGIN, false);
                    UsingFirebaseAnalytic.instance.TrackingIxtaNix_Freetrial_click();
                }
                else
                {
                    this.PostEvent(EventID.ONBOARDING_SHOW_REGISTER, false);
                    this.PostEvent(EventID.ONBOARDING_SHOW_LOGIN, true);
                }
                
            }
        }

        /// <summary>
        /// Posts only the login event; the register panel is not hidden here.
        /// </summary>
        public void ShowLogin()
        {
            this.PostEvent(EventID.ONBOARDING_SHOW_LOGIN, true);
        }
    }
}
