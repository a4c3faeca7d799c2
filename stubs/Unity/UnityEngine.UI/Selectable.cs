// Stand-in for Unity UI's controls: Selectable, Button, Toggle, Slider, InputField (values kept plainly; setters raise their events as Unity does).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        [SerializeField] Graphic m_TargetGraphic;
        /// <summary>The target graphic as an Image: the scene's, else the object's Image, else one added as a Button's prefab holds it.</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                return m_TargetGraphic as Image;
            }
            set => m_TargetGraphic = value;
        }
    }

    /// <summary>onClick is invoked by whoever presses it (the host's call, tests).</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        Owned<ButtonClickedEvent> click;
        public ButtonClickedEvent onClick { get => click.Get(this); set => click.Set(this, value); }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        Owned<ToggleEvent> changed;
        public ToggleEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        bool isOnValue;
        /// <summary>Raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get => isOnValue;
            set { if (isOnValue == value) return; isOnValue = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        Owned<SliderEvent> changed;
        public SliderEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        float max = 1f, valueField;
        /// <summary>As Unity, a new maximum clamps the value again (raising onValueChanged if that changes it).</summary>
        public float maxValue { get => max; set { max = value; this.value = valueField; } }

        /// <summary>Clamped to [0, maxValue]; raises onValueChanged when it changes.</summary>
        public float value
        {
            get => valueField;
            set
            {
                float v = Mathf.Clamp(value, 0f, max);
                if (v == valueField) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        Owned<OnChangeEvent> changed;
        public OnChangeEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        string textValue = "";
        /// <summary>Raises onValueChanged when the text changes (typing, or code setting it).</summary>
        public string text
        {
            get => textValue;
            set { value ??= ""; if (textValue == value) return; textValue = value; onValueChanged.Invoke(value); }
        }
    }
}
