// Stand-in for Unity UI's layout: layout groups, CanvasScaler, LayoutRebuilder (settings kept as plain values; nothing is laid out).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        Owned<RectOffset> paddingValue;
        public RectOffset padding
        {
            get => paddingValue.Get(this, p => new RectOffset { left = p.left, right = p.right, top = p.top, bottom = p.bottom });
            set => paddingValue.Set(this, value);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out headless.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
