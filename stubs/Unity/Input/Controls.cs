// Stand-in for UnityEngine.InputSystem controls and devices: keyboard and mouse fed by the console and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract partial class InputControl
    {
        internal readonly List<InputControl> m_Children = new List<InputControl>();
        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;
        public abstract object ReadValueAsObject();
        /// <summary>
        /// A control that does not override this reports 0 here, where Unity's EvaluateMagnitude
        /// gives -1 for a control without a magnitude; Sample in InputAction treats 0 as not
        /// actuated.
        /// </summary>
        public virtual float EvaluateMagnitude() => 0f;
        internal virtual void Latch() { foreach (var c in m_Children) c.Latch(); }
        public InputControl TryGetChildControl(string childPath)
        {
            InputControl cur = this;
            foreach (var part in childPath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                InputControl next = null;
                foreach (var c in cur.m_Children) if (string.Equals(c.name, part, StringComparison.OrdinalIgnoreCase)) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        internal T Add<T>(string n, T c) where T : InputControl
        {
            c.name = n; c.parent = this; c.device = this as InputDevice ?? device;
            m_Children.Add(c);
            return c;
        }
        public override string ToString() => $"{GetType().Name}:{path}";
    }

    public abstract partial class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
        public TValue value => ReadValue();
        public override object ReadValueAsObject() => ReadValue();
    }

    public partial class AxisControl : InputControl<float>
    {
        internal float m_Pending, m_Value, m_Prev;
        internal bool m_Accumulate;
        public override float ReadValue() => m_Value;
        public override float EvaluateMagnitude() => Math.Abs(m_Value);
        internal override void Latch() { m_Prev = m_Value; m_Value = m_Pending; if (m_Accumulate) m_Pending = 0f; }
    }

    public partial class ButtonControl : AxisControl
    {
    }

    public partial class KeyControl : ButtonControl { }

    public partial class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; }
        public AxisControl y { get; }
        public Vector2Control() { x = Add("x", new AxisControl()); y = Add("y", new AxisControl()); }
        public override Vector2 ReadValue() => new Vector2(x.m_Value, y.m_Value);
        public override float EvaluateMagnitude() { var v = ReadValue(); return (float)Math.Sqrt(v.x * v.x + v.y * v.y); }
        internal void SetPending(Vector2 v) { x.m_Pending = v.x; y.m_Pending = v.y; }
        internal void SetNow(Vector2 v) { SetPending(v); x.m_Value = v.x; y.m_Value = v.y; }
    }

    public partial class DeltaControl : Vector2Control
    {
        public DeltaControl() { x.m_Accumulate = true; y.m_Accumulate = true; }
        internal void Accumulate(float dx, float dy) { x.m_Pending += dx; y.m_Pending += dy; }
    }

    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled }

    public abstract partial class InputDevice : InputControl
    {
        public bool added { get; internal set; }
        public override object ReadValueAsObject() => null;
        internal bool MatchesLayout(string layoutName)
        {
            for (var t = GetType(); t != null && t != typeof(InputControl); t = t.BaseType)
                if (string.Equals(t.Name, layoutName, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        public virtual void MakeCurrent() { }
    }

    public partial class Keyboard : InputDevice
    {
        /// <summary>
        /// These are the only keys on this keyboard, so a binding path to any other key Unity's
        /// Keyboard has, such as the numpad keys, resolves to no control.
        /// </summary>
        static readonly string[] KeyNames =
        {
            "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period", "slash", "backslash",
            "leftBracket", "rightBracket", "minus", "equals",
            "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z",
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
            "leftShift", "rightShift", "leftAlt", "rightAlt", "leftCtrl", "rightCtrl", "leftMeta", "rightMeta",
            "escape", "leftArrow", "rightArrow", "upArrow", "downArrow", "backspace", "pageDown", "pageUp", "home", "end", "insert", "delete",
            "f1", "f2", "f3", "f4", "f5", "f6", "f7", "f8", "f9", "f10", "f11", "f12",
        };
        static Keyboard s_Current;
        /// <summary>
        /// Reading current creates the default keyboard and mouse on first use. Unity's current
        /// just returns the last keyboard made current, or null, and adds no device.
        /// </summary>
        public static Keyboard current { get { InputSystem.EnsureDevices(); return s_Current; } internal set => s_Current = value; }
        public Keyboard()
        {
            name = "Keyboard";
            foreach (var k in KeyNames) Add(k, new KeyControl());
        }
        public override void MakeCurrent() => current = this;
    }

    public partial class Pointer : InputDevice
    {
        static Pointer s_Current;
        public static Pointer current { get { InputSystem.EnsureDevices(); return s_Current; } internal set => s_Current = value; }
        public Vector2Control position { get; }
        public DeltaControl delta { get; }
        public Pointer()
        {
            position = Add("position", new Vector2Control());
            delta = Add("delta", new DeltaControl());
        }
        public override void MakeCurrent() => current = this;
    }

    public partial class Mouse : Pointer
    {
        static Mouse s_Current;
        public static new Mouse current { get { InputSystem.EnsureDevices(); return s_Current; } internal set => s_Current = value; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public Mouse()
        {
            name = "Mouse";
            leftButton = Add("leftButton", new ButtonControl());
            rightButton = Add("rightButton", new ButtonControl());
            middleButton = Add("middleButton", new ButtonControl());
        }
        public void WarpCursorPosition(Vector2 position) => this.position.SetNow(position);
        public override void MakeCurrent() { current = this; Pointer.current = this; }
    }
}
