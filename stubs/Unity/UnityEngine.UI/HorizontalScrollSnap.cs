// Stand-in for the Unity UI Extensions plug-in's HorizontalScrollSnap: a page index over the children of the ScrollRect's content.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage { get; private set; }
        public bool _pointerDown;

        public class SelectionPageChangedEvent : Events.UnityEvent<int> { }
        Owned<SelectionPageChangedEvent> pageChanged;
        /// <summary>Raised with the page each time the snap goes to one, as the plug-in's ScreenChange does.</summary>
        public SelectionPageChangedEvent OnSelectionPageChangedEvent => pageChanged.Get(this);

        int Pages
        {
            get
            {
                var content = GetComponent<ScrollRect>()?.content;
                return content != null ? content.childCount : transform.childCount;
            }
        }

        public void NextScreen() { if (CurrentPage < Pages - 1) GoToScreen(CurrentPage + 1); }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= Pages) return;
            CurrentPage = screenIndex;
            var scroll = GetComponent<ScrollRect>();
            if (scroll != null) scroll.horizontalNormalizedPosition = Pages > 1 ? screenIndex / (float)(Pages - 1) : 0f;
            OnSelectionPageChangedEvent.Invoke(screenIndex);
        }
    }
}
