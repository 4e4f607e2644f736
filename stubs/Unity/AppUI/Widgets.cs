// Stand-in for Unity.AppUI.UI widgets: BaseVisualElement, Text, Button, IntField, TextField and ChangingEvent.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

namespace Unity.AppUI.UI
{
    public partial class BaseVisualElement : VisualElement { }

    public partial class Text : TextElement
    {
        public Text() { AddToClassList("appui-text"); }
        public Text(string text) : this() { this.text = text; }
    }

    public partial class ChangingEvent<TValue>
    {
        public TValue previousValue { get; internal set; }
        public TValue newValue { get; internal set; }
        public VisualElement target { get; internal set; }
    }

    public partial class Button : BaseVisualElement
    {
        readonly Text _title;
        public event Action clicked;

        [UxmlAttribute]
        public string title { get => _title.text; set => _title.text = value; }

        public Button() : this(null) { }

        /// <summary>
        /// Only a title Text is built here, unlike App UI's Button, which also has leading and
        /// trailing icons and size, variant and quiet options.
        /// </summary>
        public Button(Action clickEvent)
        {
            AddToClassList("appui-button");
            focusable = true;
            _title = new Text { name = "appui-button__title" };
            hierarchy.Add(_title);
            if (clickEvent != null) clicked += clickEvent;
            RegisterCallback<ClickEvent>(OnClick);
            RegisterCallback<NavigationSubmitEvent>(OnClick);
        }

        void OnClick(EventBase evt)
        {
            if (!enabledInHierarchy) return;
            try { clicked?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // Shared part of the input fields: value, changing callbacks and what a user typing does.
    public abstract partial class InputFieldBase<TValue> : BaseVisualElement, INotifyValueChanged<TValue>
    {
        TValue _value;
        readonly List<EventCallback<ChangingEvent<TValue>>> _changing = new List<EventCallback<ChangingEvent<TValue>>>();

        [UxmlAttribute]
        public TValue value
        {
            get => _value;
            set
            {
                if (EqualityComparer<TValue>.Default.Equals(_value, value)) return;
                var previous = _value;
                SetValueWithoutNotify(value);
                using (var evt = ChangeEvent<TValue>.GetPooled(previous, value))
                {
                    evt.target = this;
                    SendEvent(evt);
                }
            }
        }

        public virtual void SetValueWithoutNotify(TValue newValue) { _value = newValue; OnValueSet(); }

        protected virtual void OnValueSet() { }

        public void RegisterValueChangingCallback(EventCallback<ChangingEvent<TValue>> callback) { if (callback != null) _changing.Add(callback); }

        internal abstract bool TryParse(string text, out TValue parsed);

        // The user typed text and committed it: changing callbacks see the new value, then the value changes.
        internal override string UserInput(string text)
        {
            var label = string.IsNullOrEmpty(name) ? GetType().Name : name;
            if (!enabledInHierarchy) return $"{label} is disabled; nothing typed";
            if (!TryParse(text, out var parsed)) return $"'{text}' is not a valid {typeof(TValue).Name} for {label}";
            var evt = new ChangingEvent<TValue> { previousValue = _value, newValue = parsed, target = this };
            foreach (var callback in _changing.ToArray())
            {
                try { callback(evt); }
                catch (Exception e) { Debug.LogException(e); }
            }
            value = parsed;
            return $"{label} = {value}" + (this is TextField { invalid: true } ? " (invalid)" : "");
        }
    }

    public partial class IntField : InputFieldBase<int>
    {
        public IntField() { AddToClassList("appui-numeric-field"); focusable = true; }
        /// <summary>
        /// Takes only a plain invariant-culture integer and never clamps it, unlike App UI's
        /// IntField, which also has lowValue, highValue and formatString.
        /// </summary>
        internal override bool TryParse(string text, out int parsed) => int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed);
    }

    public partial class TextField : InputFieldBase<string>
    {
        Func<string, bool> _validateValue;
        bool _invalid;

        public TextField() { AddToClassList("appui-textfield"); focusable = true; SetValueWithoutNotify(""); }

        public Func<string, bool> validateValue { get => _validateValue; set => _validateValue = value; }

        [UxmlAttribute]
        public bool invalid
        {
            get => _invalid;
            set { _invalid = value; EnableInClassList("is-invalid", value); }
        }

        public override void SetValueWithoutNotify(string newValue) => base.SetValueWithoutNotify(newValue ?? "");

        protected override void OnValueSet()
        {
            if (_validateValue != null) invalid = !_validateValue(value);
        }

        internal override bool TryParse(string text, out string parsed) { parsed = text ?? ""; return true; }
    }
}
