using UnityEngine;

namespace Benefit
{
    /// <summary>
    /// The "stay a little longer" popup over the Benefit register panel: staying goes back to the
    /// form, quitting leaves the panel.
    /// </summary>
    public class BenefitKeepUserPopupCtrl : MonoBehaviour
    {
        private BenefitRegisterPanelCtrl _panel;

        public void OnRegister(BenefitRegisterPanelCtrl panel)
        {
            _panel = panel;
        }

        public void OnClickStay()
        {
            gameObject.SetActive(false);
            _panel.OnScrollToBottom();
        }

        public void OnClickQuit()
        {
            _panel.ForceQuitPanel();
        }
    }
}
