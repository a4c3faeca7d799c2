// Stand-in for Unity UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text (sprite, color, fill and text kept as plain values).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type { get; set; } = Type.Simple;
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;

        /// <summary>Sizes the rect to the sprite's pixel size; a blank sprite (no size) leaves it as it is.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && sprite.rect.width > 0 && sprite.rect.height > 0) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
