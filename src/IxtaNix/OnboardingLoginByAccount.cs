/*
 * Provides the username/password login form. The login button is enabled only while both fields
 * are non-empty. The username loses all whitespace and is normalized through LocaleUtils, and the
 * password is trimmed; both are validated before the request. A result of 0 shows an error for 3
 * seconds, and any other result loads home. The show/hide password buttons swap visibility, while
 * OnClickShowHidePass toggles masking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QuanoLio;

namespace IxtaNix
{
    public class OnboardingLoginByAccount : MonoBehaviour
    {

        private OnboardingController mainController;

        private OnboardingLogin loginPanelController;

        [SerializeField] GameObject _btnBack;
        [SerializeField] TMP_InputField _ipfUsername;
        [SerializeField] TMP_InputField _ipfPassword;
        [SerializeField] Button _loginBtn;
        [SerializeField] GameObject _error;
        [SerializeField] private List<Button> showHidePassword;
        [SerializeField] private Sprite grayColor;
        [SerializeField] private Sprite greenColor;

        void Awake()
        {
            this.mainController = GetComponentInParent<OnboardingController>();
            this.loginPanelController = GetComponentInParent<OnboardingLogin>();
        }

        private void Start()
        {
            // The back button is hidden in the new onboarding flow.
            _btnBack.SetActive(!DataManager.Instance.quanoLioConfig._isNewOnboarding);
            
            _ipfUsername.onValueChanged.AddListener(a =>
            {
                CheckInputFields();
            });
            _ipfPassword.onValueChanged.AddListener(a =>
            {
                CheckInputFields();
            });
            
            foreach (var btn in showHidePassword)
            {
                // Each loop iteration gets its own btn variable, so every listener passes the
                // button it was attached to.
                btn.onClick.AddListener(() => { OnButtonClick(btn); });
            }
        }
        
        private void CheckInputFields()
        {
            if (_ipfUsername.text.Length > 0 && _ipfPassword.text.Length > 0)
            {
                _loginBtn.image.sprite = greenColor;
                _loginBtn.interactable = true;
            }
            else
            {
                _loginBtn.image.sprite = grayColor;
                _loginBtn.interactable = false;
            }
        }
        
        /// <summary>
        /// The clicked button hides and every other button in the list shows. With a pair, this
        /// swaps the two icons.
        /// </summary>
        void OnButtonClick(Button clickedButton)
        {
            foreach (var btn in showHidePassword)
            {
                // Check if this is the button that was clicked
                if (btn == clickedButton)
                {
                    btn.gameObject.SetActive(false);
                }
                else
                {
                    btn.gameObject.SetActive(true);
                }
            }
        }
        
        public void OnClickShowHidePass()
        {
            if (_ipfPassword.contentType == TMP_InputField.ContentType.Password)
            {
                _ipfPassword.contentType = TMP_InputField.ContentType.Standard;
            }
            else
            {
                _ipfPassword.contentType = TMP_InputField.ContentType.Password;
            }
            // Redraws the existing text under the new content type, so masking changes at once.
            _ipfPassword.ForceLabelUpdate();
        }

        public void OnClickBack()
        {
            _ipfUsername.text = string.Empty;
            _ipfPassword.text = string.Empty;
            this.gameObject.SetActive(false);
        }

        string getUserName() {
            // Removes every whitespace character, including inner ones. For example, " an h "
            // becomes "anh" before normalization.
            return LocaleUtils.normalizeNonAccentVietnamese( new string(_ipfUsername.text.Where(c => !char.IsWhiteSpace(c)).ToArray()));
        }
        string getPassword() {
            // Only leading and trailing whitespace is removed; inner spaces are kept.
            return _ipfPassword.text.Trim();
        }

        public void OnClickLogin()
        {
            string username = getUserName();
            string password = getPassword();

            if (CheckInternetConnection.CheckConnectionNow())
            {
                // Validation sees the normalized values, not the raw field text.
                if (DEFINE.ValidateInputText(username) && DEFINE.ValidateInputText(password))
                {
                    WaitingCycle.WaitingForResponse();
                    StartCoroutine(APIRequest.instance.ApiLoginByUserNameAndPassword(username, password, LoginCallBack));
                }
                else
                {
                    ShowError(StringLibrary.INVALID_ACCOUNT_INFO);
                }
            }
            else
            {
                this.PostEvent(EventID.ONBOARDING_NETWORK_ERROR);
            }
        }

        private void LoginCallBack(int result, string message, string name, int errorCode)
        {
            // 1 and every other non-zero result load home; only 0 keeps the form open.
            switch (result)
            {
                case 0:
                    WaitingCycle.HideCycle();
                    ShowError(message);
                    break;
                case 1:
                    DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
                    break;
                default:
                    DEFINESchool.LoadScene(DEFINESchool.SCENE_HOME);
                    break;
            }
        }

        public void OnClickForgotPassword()
        {
            // Forgot-password opens the phone login panel through the parent OnboardingLogin, then
            // hides this form.
            loginPanelController?.OnClickByPhone();
            this.gameObject.SetActive(false);
        }

        private void ShowError(string _errorMsg)
        {
            _error.SetActive(true);
            _error.GetComponent<TMP_Text>().text = _errorMsg;
            // Each call schedules its own 3-second hide.
            TaskUtil.Delay(this, () =>
            {
                _error.SetActive(false);
            }, 3f);
        }

        public void CustomerCareCall()
        {
            Define.PhoneCall();

        }
    }

}
