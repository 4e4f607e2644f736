// Stand-in for UnityEngine.UIElements controls: TextElement, Label, TemplateContainer, UXML attributes.
using System;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UxmlElementAttribute : Attribute
    {
        public readonly string name;
        public UxmlElementAttribute() { }
        public UxmlElementAttribute(string uxmlName) { name = uxmlName; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UxmlAttributeAttribute : Attribute
    {
        public string name { get; set; }
        public string[] obsoleteNames { get; set; }
        public UxmlAttributeAttribute() { }
        public UxmlAttributeAttribute(string name) { this.name = name; }
        public UxmlAttributeAttribute(string name, params string[] obsoleteNames) { this.name = name; this.obsoleteNames = obsoleteNames; }
    }

    public partial class TemplateContainer : VisualElement
    {
        public string templateId { get; }
        public TemplateContainer() { }
        public TemplateContainer(string templateId) { this.templateId = templateId; }
    }

    public partial class TextElement : VisualElement, INotifyValueChanged<string>
    {
        string m_Text = string.Empty;
        public static readonly string ussClassName = "unity-text-element";
        public TextElement() { AddToClassList(ussClassName); }
        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                var old = m_Text;
                m_Text = value;
                if (panel != null) SendEvent(ChangeEvent<string>.GetPooled(old, value));
            }
        }
        string INotifyValueChanged<string>.value { get => text; set => text = value; }
        void INotifyValueChanged<string>.SetValueWithoutNotify(string newValue) => m_Text = newValue ?? string.Empty;
    }

    public partial class Label : TextElement
    {
        public new static readonly string ussClassName = "unity-label";
        public Label() : this(string.Empty) { }
        public Label(string text) { AddToClassList(ussClassName); this.text = text; }
    }
}
