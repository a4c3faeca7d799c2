using Lean.Localization;
using UnityEngine;

namespace IxtaNix
{
    /// <summary>
    /// Shows and hides the onboarding panels on the events they post: the intro carousel (trial
    /// guiding), the login menu and the register panel. A network error opens a dialog.
    /// </summary>
    public class OnboardingUIManager : MonoBehaviour
    {
        [SerializeField] private OnboardingMain _main;
        [SerializeField] private OnboardingLogin _login;
        [SerializeField] private OnboardingRegister _register;

        private void Start()
        {
            this.RegisterListener(EventID.ONBOARDING_GUILDING_TRIAL_LEARN, (param) => _main.ShowHidePanel((bool)param));
            this.RegisterListener(EventID.ONBOARDING_SHOW_LOGIN, (param) => _login.ShowHidePanel((bool)param));
            this.RegisterListener(EventID.ONBOARDING_SHOW_REGISTER, (param) => _register.ShowHidePanel((bool)param));
            this.RegisterListener(EventID.ONBOARDING_NETWORK_ERROR, (param) => PopupManager.PopUpDialog(
                LeanLocalization.GetTranslationText("common/notification"), LeanLocalization.GetTranslationText("message/unknownNetworkError"),
                LeanLocalization.GetTranslationText("common/close"), "", "", PopupManager.DialogType.OkDialog, null, null));
        }
    }
}
