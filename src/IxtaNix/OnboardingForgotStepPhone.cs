/*
 * Runs phone-based account recovery. A phone number is validated and an OTP is requested through
 * the base-class helpers. The entered OTP is then checked, and the user logs in by phone and moves
 * to the home scene. phoneNumbers keeps the number from the last valid request and is reused by
 * resend, check and login, so the phone step must succeed before verification.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
namespace IxtaNix
{
    public class OnboardingForgotStepPhone : PhoneValidateNewController
    {
        private OnboardingController mainController;
        [SerializeField] private TopController top;
        [SerializeField] private Sprite grayColor;
        [SerializeField] private Sprite greenColor;
        string phoneNumbers = "";
        
        void Awake()
        {
            this.mainController = GetComponentInParent<OnboardingController>();
        }

        public void Start()
        {
            // The button's sprite and interactivity follow the phone field on every edit.
            inputPhone.onValueChanged.AddListener(a => { UpdateButtonSprite(); });
        }
        
        private void UpdateButtonSprite()
        {
            if (inputPhone.text.Length > 0)
            {
                sendPhoneBtn.image.sprite = greenColor;
                sendPhoneBtn.interactable = true;
            }
            else
            {
                sendPhoneBtn.image.sprite = grayColor;
                sendPhoneBtn.interactable = false;
            }
        }
        
        public void MakePhoneCall()
        {
            DEFINE.PhoneCall();
        }

        public void OnClickBack()
        { 
            // When HideOTPOnBack reports true, only the step indicator resets and the panel stays
            // open. Otherwise both fields are cleared and the panel hides.
            if (HideOTPOnBack())
            {
                top?.ResetTop();
            }
            else
            {
                inputPhone.text = string.Empty;
                inputOTP.text = string.Empty;
                this.gameObject.SetActive(false);
            }

        }
        public void OnClickNext()
        {
            string phone = GetPhoneNumbersInput();
            CheckLoginByPhoneNumbers(phone);
        }

        private void CheckLoginByPhoneNumbers(string phone)
        {
            if (CheckInternetConnection.CheckConnectionNow())
            {
                if (DEFINE.ValidateInputPhoneNumbers(phone))
                {
                    WaitingCycle.WaitingForResponse();
                    // The number is stored only after validation, so a rejected entry leaves the
                    // earlier number in place for ResendOTP.
                    phoneNumbers = phone;
                    GetOTP();
                }
                else
                {
                    ShowErrorPhoneInput(StringLibrary.INVALID_PHONE_INPUT);
                }
            }
            else
            {
                this.PostEvent(EventID.ONBOARDING_NETWORK_ERROR);
            }
        }
        
        private void GetOTP()
        {
            GetOTP(phoneNumbers, ReceivedOTP);
        }

        /// <summary>
        /// Resends to the stored number, not to the current field text.
        /// </summary>
        public void ResendOTP()
        {
            GetOTP(phoneNumbers, ReceivedOTP);
        }
        
        private void ReceivedOTP(bool res, string message)
        {
            if (res)
            {
                ShowOTP(phoneNumbers);
                top?.SetFullStep();
            }
            else
            {
                // The error appears on whichever field belongs to the current step.
                if (IsCurrentStepOTP())
                {
                    ShowErrorOTPInput(message);
                }
                else
                {
                    ShowErrorPhoneInput(message);
                }
            }
            // Runs for both outcomes, ending the spinner started in CheckLoginByPhoneNumbers.
            WaitingCycle.HideCycle();
        }

        public void OnVerifyOTP()
        {
            string otpCode = GetOTPInput();
            AuthenticatePhoneNumbers(otpCode);
        }

        private void AuthenticatePhoneNumbers(string otpCode)
        {
            if (CheckInternetConnection.CheckConnectionNow())
            {
                if (DEFINE.ValidateInputOTP(otpCode))
                {
                    // Checks the OTP against the stored number from the last successful phone
                    // step; the phone field is not read again.
                    CheckOTP(phoneNumbers, otpCode, OnValidPhoneNumbers);
                }
                else
                {
                    ShowErrorOTPInput(LeanLocalization.GetTranslationText("message/incorrectOTP"));
                }
            }
            else
            {
                this.PostEvent(EventID.ONBOARDING_NETWORK_ERROR);
            }
        }

        private void OnValidPhoneNumbers(bool res, string message)
        {
            if (res == true)
            {
                StartCoroutine(APIRequest.instance.ApiLoginByPhoneNumbers(phoneNumbers, AuthenticateDone));
            }
            else
            {
                ShowErrorOTPInput(message);
                WaitingCycle.HideCycle();
            }
        }

        /// <summary>
        /// The home scene loads whatever res and message are.
        /// </summary>
        private void AuthenticateDone(bool res, string message)
        {
            DEFINE.LoadScene(DEFINE.SCENE_HOME);
        }
    }

}    
