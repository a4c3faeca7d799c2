/*
 * Drives the activation-code panel. It validates the entered code and sends it with the stored
 * user id, then shows a failure, success or already-used panel based on the callback result. On
 * success it copies the VIP day counts from APIRequest's user info into DataManager. Confirming
 * the success panel branches on active_state: it either reloads user info after a 5-second delay
 * and loads home, or opens phone confirmation. The callback re-enables the confirm button and
 * hides the spinner for every result.
 */
using System;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IxtaNix
{
    public class OnboardingActiveCode : MonoBehaviour
    {
        [SerializeField] InputField _ipfCode;
        [SerializeField] Button _btnConfirm;
        [SerializeField] GameObject _panelMain;

        [Header("Activecode Fail")]
        [SerializeField] GameObject _panelActiveFail;

        [Header("Activecode Success")]
        [SerializeField] GameObject _panelActiveSuccess;

        [Header("Activecode Old Code")]
        [SerializeField] GameObject _panelOldCode;

        [Header("Activecode Confirm Info")]
        [SerializeField] GameObject _panelConfirmPhone;

        string _phoneNumbers = "";
        private string _resoponeSuccess = string.Empty;
     

        public void OnClickBackActiveCode()
        {
            // In the home-account scene the panel is destroyed. Elsewhere it is cleared and hidden
            // so it can be reused.
            if (DEFINE.getNameScene().Equals(DEFINE.SCENE_HOME_ACCOUNT))
            {
                Destroy(gameObject);
                return;
            }

            _ipfCode.text = "";
            _panelMain.SetActive(false);
        }

        public void OnClickAceptActiveCode()
        {
            string code = _ipfCode.text;

            if (CheckInternetConnection.CheckConnectionNow())
            {
                if (DEFINE.ValidateInputCode(code))
                {
                    // The button stays disabled until CallbackActiveCode re-enables it, so
                    // repeated taps cannot start parallel requests.
                    _btnConfirm.enabled = false;
                    // -1 is sent when no user id has been stored.
                    int userid = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
                    WaitingCycle.WaitingForResponse();
                    StartCoroutine(APIRequest.instance.ApiLoginByActiveCode(_ipfCode.text, userid, CallbackActiveCode));
                    return;
                }
                // Reached only when a connection exists but the code fails validation.
                ShowPanelActiveFailed();
            }
            else
            {
                this.PostEvent(EventID.SHOW_NETWORK_DISCONNECT, true);
                return;
            }
        }

        public void CallbackActiveCode(int result, string message, string phone)
        {
            // 0 means failure, 1 success and 2 an already-used code. Any other value only
            // re-enables the button and hides the spinner.
            switch (result)
            {
                case 0:
                    ShowPanelActiveFailed();
                    break;
                case 1:
                    ShowPanelActiveSuccess();

                    // This reads APIRequest.instance.userInfo as it stands when the activation
                    // callback runs.
                    DataManager.Instance.jalnenixKeyProfile.vipDay = APIRequest.instance.userInfo.info.days_vip;
                    DataManager.Instance.jalnenixKeyProfile.vipDayMath = APIRequest.instance.userInfo.info.days_vip_math;
                    DataManager.Instance.jalnenixKeyProfile.vipDayStory = APIRequest.instance.userInfo.info.days_vip_story;
                    DataManager.Instance.jalnenixKeyBool.checkVipDay = true;


                    break;
                case 2:
                    _panelOldCode.SetActive(true);
                    break;
            }
            _btnConfirm.enabled = true;
            WaitingCycle.HideCycle();
        }


        //--------------------------------------------
        //Show panel active fail
        //--------------------------------------------
        public void OnclickCallPhone()
        {
            DEFINE.PhoneCall();
        }

        public void ShowPanelActiveFailed()
        {
            _panelActiveFail.SetActive(true);
        }

        public void OnCloseActiveFailed()
        {
            _panelActiveFail.SetActive(false);
        }

        //--------------------------------------------
        //Show panel active success
        //--------------------------------------------
        public void ShowPanelActiveSuccess()
        {
            _panelActiveSuccess.SetActive(true);
        }
        
		public void OnCheckActiveSuccess()
        {
			MainInfo mainInfo = APIRequest.instance.userInfo.info;
            _panelActiveSuccess.SetActive(false);
            DataManager.Instance.ixtaNixConfig.isOpenPopupBGV = true;
            // An empty active_state skips to the delayed reload at the end. "0" waits 5 seconds,
            // reloads user info, loads home and returns early. Any other number opens phone
            // confirmation and then also falls through to the delayed reload. int.Parse throws on
            // non-numeric text.
            if (!string.IsNullOrEmpty(mainInfo.active_state))
            {
                if (int.Parse(mainInfo.active_state) == 0)
            {
                WaitingCycle.WaitingForResponse();
                // The home tab is preselected before the scene loads.
                DEFINE._currentMenu = BottomMenu.HOME;
                this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);
                TaskUtil.Delay(this, () =>
                {
                    StartCoroutine(APIRequest.instance.ApiUserInfo(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(),
                    isDone =>
                    {
                        if (isDone)
                        {
                            DEFINE.LoadScene(DEFINE.SCENE_HOME);
                        }
                        else
                        {
                            PopupManager.PopUpDialog(LeanLocalization.GetTranslationText("common/notification"), LeanLocalization.GetTranslationText("message/unknownNetworkError"),
                                LeanLocalization.GetTranslationText("common/close"), "", "", PopupManager.DialogType.OkDialog, null, () =>
                                {
                                    // Closing the error dialog still loads the home scene.
                                    Define.loadScene(Define.SCENE_HOME);
                                });
                        }
                    }));
                }, 5f);
                return;
            }
                _panelConfirmPhone.SetActive(true);
                _panelConfirmPhone.GetComponent<ConfirmInfomation>().GoToConfirmUserPanel();
            }
            // Reached when active_state is empty or nonzero. The result is handled by
            // CallBackUserInfo.
            this.PostEvent(EventID.SHOW_LOADING_CIRCLE, true);
            TaskUtil.Delay(this, () =>
            {
                StartCoroutine(APIRequest.instance.ApiUserInfo(PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString(), CallBackUserInfo));
            }, 5f);
        }

        /// <summary>
        /// On success it hides the spinner and the success panel. On failure it shows a dialog
        /// whose close action loads the home scene.
        /// </summary>
        public void CallBackUserInfo(bool isDone)
        {
            if (isDone)
            {
                WaitingCycle.HideCycle();
                _panelActiveSuccess.SetActive(false);
            }
            else
            {
                PopupManager.PopUpDialog(LeanLocalization.GetTranslationText("common/notification"), LeanLocalization.GetTranslationText("message/unknownNetworkError"),
                       LeanLocalization.GetTranslationText("common/close"), "", "", PopupManager.DialogType.OkDialog, null, () =>
                       {
                           Define.loadScene(Define.SCENE_HOME);
                       });
            }
        }

        public void OnClickCloseUsedCode()
        {
            _panelOldCode.SetActive(false);
        }
    }
}
