using UnityEngine;
using UnityEngine.UI.Extensions;

namespace IxtaNix
{
    /// <summary>
    /// The home's top banner: registers itself with HomeUIManager, which pauses and resumes it, and
    /// turns to the next page every few seconds, back to the first after the last.
    /// </summary>
    public class BannerSwipeController : MonoBehaviour
    {
        [SerializeField] private HorizontalScrollSnap _scrollSnap;
        [SerializeField] private float _timeSwipe = 4f;

        private void Start()
        {
            this.PostEvent(EventID.HOME_BANNER_REGISTER, this);
            OnResumeBanner();
        }

        private void NextBanner()
        {
            int page = _scrollSnap.CurrentPage;
            _scrollSnap.NextScreen();
            if (_scrollSnap.CurrentPage == page)
            {
                _scrollSnap.GoToScreen(0);
            }
        }

        public void OnPauseBanner()
        {
            CancelInvoke(nameof(NextBanner));
        }

        public void OnResumeBanner()
        {
            CancelInvoke(nameof(NextBanner));
            InvokeRepeating(nameof(NextBanner), _timeSwipe, _timeSwipe);
        }
    }
}
