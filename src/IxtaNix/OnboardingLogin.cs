/*
 * Acts as the login hub, opening the account, phone and activation-code sub-panels. Review mode
 * hides the activation button and the title and switches the trial label text. Back posts events
 * that hide login and show the trial guide. Register-trial delegates to the parent
 * OnboardingController.
 */
using TMPro;
using UnityEngine;


namespace IxtaNix
{
    public class OnboardingLogin : MonoBehaviour
    {
        private OnboardingController mainController;
        [SerializeField] private GameObject _panelMain;
        [SerializeField] private GameObject _panelLoginByAccount;
        [SerializeField] private GameObject _panelLoginByPhone;
        [SerializeField] private GameObject _panelActiveCode;
        [SerializeField] GameObject activeCodeBtn;
        [SerializeField] GameObject titleMainLogin;
        [SerializeField] TMP_Text _txtLearnTrial;

        void Awake()
        {
            this.mainController = GetComponentInParent<OnboardingController>();
        }
        
        private void Start()
        {
            DeactiveByReview(DataManager.Instance.ixtaNixConfig.isReview);
        }

        private void DeactiveByReview(bool isReview)
        {
            // The null-conditional calls skip whichever of these objects is not assigned.
            activeCodeBtn?.SetActive(!isReview);
            titleMainLogin?.SetActive( !isReview);
            if (_txtLearnTrial)
            {
                // The review flag picks which of the two literal labels is shown.
                _txtLearnTrial.text = isReview ? "Đăng ký học ngay" : "Đăng ký học thử";
            }
        }

        public void ShowHidePanel(bool isShow = false)
        {
            this.gameObject.SetActive(isShow);
        }

        public void OnClickBackToRegister()
        {
            this.PostEvent(EventID.ONBOARDING_SHOW_LOGIN, false);
            this.PostEvent(EventID.ONBOARDING_GUILDING_TRIAL_LEARN, true);
        }

        public void OnClickLoginByAccount()
        {
            _panelLoginByAccount.SetActive(true);
        }

        public void OnClickByPhone()
        {
            _panelLoginByPhone.SetActive(true);
        }

        public void OnClickActiveCode()
        {
            _panelActiveCode.SetActive(true);
        }

        public void OnClickRegisterTrial()
        {
            // Does nothing when no OnboardingController exists among the parents.
            mainController?.ShowRegister();
        }
    }
}
