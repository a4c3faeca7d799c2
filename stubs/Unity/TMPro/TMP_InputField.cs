// Stand-in for TextMeshPro's TMP_InputField: text and content type as plain values; the text setter raises onValueChanged.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public class OnChangeEvent : UnityEvent<string> { }
        Owned<OnChangeEvent> changed;
        public OnChangeEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        public ContentType contentType { get; set; } = ContentType.Standard;

        string textValue = "";
        /// <summary>Raises onValueChanged when the text changes (typing, or code setting it).</summary>
        public string text
        {
            get => textValue;
            set { value ??= ""; if (textValue == value) return; textValue = value; onValueChanged.Invoke(value); }
        }

        /// <summary>Nothing is drawn, so there is no label to update.</summary>
        public void ForceLabelUpdate() { }
    }
}
