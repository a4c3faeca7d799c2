// Stand-in for Unity UI's ScrollRect: content and scroll position as plain values; setting the position raises onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Owned<ScrollRectEvent> changed;
        public ScrollRectEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        [SerializeField] RectTransform m_Content;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool vertical { get; set; } = true;

        /// <summary>The normalized position: x from the left, y from the bottom (starts at the top, as Unity's).</summary>
        Vector2 position = new Vector2(0, 1);
        public float horizontalNormalizedPosition
        {
            get => position.x;
            set { if (position.x == value) return; position = new Vector2(value, position.y); onValueChanged.Invoke(position); }
        }
    }
}
