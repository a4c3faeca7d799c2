/*
 * Runs the intro carousel. It auto-advances every 4 seconds through InvokeRepeating, skipping
 * ticks while the user holds the pointer. On page index 4, NextScreen pauses the timer, waits 5
 * seconds and wraps to page 0. The buttons lead to register or login and post the trial-guide hide
 * event; going to login also stops auto-advance permanently.
 */
using DG.Tweening;
using UnityEngine;

namespace IxtaNix
{
    public class OnboardingMain : MonoBehaviour
    {
        private OnboardingController mainController;

        [SerializeField] UnityEngine.UI.Extensions.HorizontalScrollSnap HScr;
        /// <summary>
        /// Once StopAutoNextPage clears this flag, neither AutoNextPage nor a pending wrap restarts
        /// the timer.
        /// </summary>
        private bool isAutoNextPage = true;
        private DG.Tweening.Tween tween;
        void Awake()
        {
            this.mainController = GetComponentInParent<OnboardingController>();
        }
        private void OnEnable()
        {
            // Analytics fire on every enable, not only the first.
            UsingFirebaseAnalytic.instance.TrackingIxtaNix_Onboarding_view();
        }

        void Start()
        {
            AutoNextPage();
        }

        void AutoNextPage()
        {
            if (!isAutoNextPage)
            {
                return;
            }
            // No timer starts if the carousel already begins at index 4 or beyond.
            if (HScr.CurrentPage < 4)
            {
                // The first advance comes after 4 seconds, then one every 4 seconds.
                InvokeRepeating("NextPage", 4f, 4f);
            }
        }


        public void StopAutoNextPage(bool isKillTween)
        {
            isAutoNextPage = false;
            CancelInvoke("NextPage");
            if (isKillTween && tween != null)
            {
                tween.Kill();
                tween = null;
            }
        }

        void NextPage()
        {
            // A tick during a drag is skipped rather than overriding it, and the repeating timer
            // keeps running.
            if (HScr._pointerDown == false)
                HScr.NextScreen();
        }

        /// <summary>
        /// On the last page, the timer pauses for 5 seconds, then wraps to page 0 and resumes
        /// unless it was stopped meanwhile. A second pending wrap replaces the timer rather than
        /// adding one.
        /// </summary>
        public void NextScreen()
        {
            if (HScr.CurrentPage == 4)
            {
                CancelInvoke("NextPage");
                TaskUtil.Delay(this, () =>
                {
                    if (isAutoNextPage)
                    {
                        HScr.GoToScreen(0);
                        CancelInvoke("NextPage");
                        InvokeRepeating("NextPage", 4f, 4f);
                    }
                }, 5f);
            }
        }

        public void ShowHidePanel(bool isShow = false)
        {
            this.gameObject.SetActive(isShow);
        }

        public void OnClickRegister()
        {
            mainController?.ShowRegister();
            // Registering does not stop the carousel, unlike OnClickHasAccount.
            this.PostEvent(EventID.ONBOARDING_GUILDING_TRIAL_LEARN, false);
        }
        
        public void OnClickHasAccount()
        {
            this.PostEvent(EventID.ONBOARDING_GUILDING_TRIAL_LEARN, false);
            StopAutoNextPage(true);
            mainController?.ShowLogin();
        }
    }
}
