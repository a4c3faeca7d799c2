/*
 * Acts as a panel whose only behavior is showing or hiding its own GameObject.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IxtaNix
{
    public class OnboardingReview : MonoBehaviour
    {
        public void ShowHidePanel(bool isShow = false)
        {
            this.gameObject.SetActive(isShow);
        }
    }
}
