// Stand-in for TextMeshPro's TMP_Dropdown: options, value and caption as plain values; Show() lists the options as toggles, as the real one does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }
        Owned<DropdownEvent> changed;
        public DropdownEvent onValueChanged { get => changed.Get(this); set => changed.Set(this, value); }

        Owned<List<OptionData>> optionList;
        public List<OptionData> options
        {
            get => optionList.Get(this, l => l.Select(o => new OptionData(o.text)).ToList());
            set => optionList.Set(this, value);
        }

        [SerializeField] TMP_Text m_CaptionText;
        /// <summary>The caption label; a child "Label" is made for it when the scene gave none.</summary>
        public TMP_Text captionText
        {
            get
            {
                if (m_CaptionText == null)
                {
                    var label = new GameObject("Label");
                    label.transform.SetParent(transform, false);
                    m_CaptionText = label.AddComponent<TextMeshProUGUI>();
                }
                return m_CaptionText;
            }
            set => m_CaptionText = value;
        }

        int valueField;
        /// <summary>Clamped to the options; raises onValueChanged and refreshes the caption when it changes.</summary>
        public int value
        {
            get => valueField;
            set
            {
                int v = Mathf.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (v == valueField) return;
                valueField = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts)
        {
            options.AddRange(texts.Select(t => new OptionData(t)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            valueField = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue() =>
            captionText.text = valueField < options.Count ? options[valueField].text ?? "" : "";

        // ---- the open list ----

        [SerializeField] GameObject m_List;
        public bool IsExpanded => m_List != null;

        /// <summary>
        /// Opens the list: a child "Dropdown List" holding an inactive item template, then one item per option,
        /// each a Toggle (on for the current value) with a text child. Items are copies of the first Toggle under
        /// a child "Template" when the scene has one. Turning an item on selects it and closes the list.
        /// </summary>
        public void Show()
        {
            if (IsExpanded || !isActiveAndEnabled) return;
            var template = transform.Find("Template")?.GetComponentInChildren<Toggle>(true);
            m_List = new GameObject("Dropdown List");
            m_List.transform.SetParent(transform, false);
            GameObject Item(string name)
            {
                var item = template != null ? Instantiate(template.gameObject, m_List.transform) : new GameObject("Item", typeof(Toggle));
                item.name = name;
                if (template == null) item.transform.SetParent(m_List.transform, false);
                item.SetActive(true);
                return item;
            }
            Item("Item").SetActive(false);
            for (int i = 0; i < options.Count; i++)
            {
                var item = Item($"Item {i}: {options[i].text}");
                var label = item.GetComponentInChildren<TMP_Text>(true) ?? new GameObject("Item Label", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
                if (label.transform.parent == null) label.transform.SetParent(item.transform, false);
                label.text = options[i].text;
                var toggle = item.GetComponent<Toggle>();
                toggle.isOn = i == valueField;
                int index = i;
                toggle.onValueChanged.AddListener(on => { if (on) { value = index; Hide(); } });
            }
        }

        public void Hide()
        {
            if (m_List == null) return;
            Destroy(m_List);
            m_List = null;
        }
    }
}
