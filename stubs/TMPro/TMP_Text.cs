// Stand-in for TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_InputField and TMP_Dropdown (TextMesh Pro package), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Keeps text and size only; nothing is laid out or drawn, unlike TextMesh Pro, which renders
    /// the text.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        OnChangeEvent m_OnValueChanged;
        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }
        public string text
        {
            get => m_Text;
            set { value ??= ""; if (value == m_Text) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        DropdownEvent m_OnValueChanged;
        public DropdownEvent onValueChanged { get => m_OnValueChanged ??= new DropdownEvent(); set => m_OnValueChanged = value; }
        public List<OptionData> options { get => m_Options ??= new List<OptionData>(); set { m_Options = value; RefreshShownValue(); } }
        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }
        public void AddOptions(List<OptionData> data) => options.AddRange(data);
        // Nothing is drawn; only keeps the value inside the options.
        public void RefreshShownValue() => m_Value = Mathf.Clamp(m_Value, 0, Mathf.Max(0, options.Count - 1));
    }
}
