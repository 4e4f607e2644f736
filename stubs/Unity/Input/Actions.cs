// Stand-in for UnityEngine.InputSystem actions: assets, maps, actions and bindings read from the engine's JSON form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public partial struct InputBinding
    {
        public string path { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public override string ToString() => path;
    }

    public partial class InputAction
    {
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        internal bool m_Enabled, m_Pressed;
        internal object m_Value;
        internal float m_Magnitude;
        internal int m_PressedFrame = -1, m_ReleasedFrame = -1, m_PerformedFrame = -1;
        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled => m_Enabled;
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public InputControl activeControl { get; private set; }
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        internal InputAction(string name, InputActionType type) { this.name = name; this.type = type; }
        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.Register(this);
            var (v, mag, ctrl) = Sample();
            m_Pressed = mag >= InputSystem.PressPoint;
            // When the bound control is already actuated, a Value action here only takes its value
            // and a pressed Button action goes straight to Performed, in both cases without firing
            // callbacks; Unity's initial state check instead fires started and performed for a
            // Value action on the next update.
            if (type == InputActionType.Value && mag > 0f) { m_Value = v; m_Magnitude = mag; activeControl = ctrl; }
            else if (m_Pressed) { m_Value = v; m_Magnitude = mag; activeControl = ctrl; phase = type == InputActionType.Button ? InputActionPhase.Performed : phase; }
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            bool fire = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            m_Enabled = false;
            if (fire) Fire(canceled, InputActionPhase.Canceled);
            phase = InputActionPhase.Disabled;
            m_Value = null; m_Magnitude = 0f; m_Pressed = false; activeControl = null;
        }

        IEnumerable<InputControl> Bound()
        {
            var filter = actionMap?.devices;
            foreach (var b in m_Bindings)
            {
                // Composite entries are skipped. Their part bindings carry paths, so each part is
                // read as a separate plain binding, whereas Unity combines the parts into one
                // composite value.
                if (b.isComposite || string.IsNullOrEmpty(b.path)) continue;
                foreach (var c in InputSystem.Resolve(b.path))
                    if (filter == null || filter.Contains(c.device)) yield return c;
            }
        }

        (object, float, InputControl) Sample()
        {
            object best = null; float mag = 0f; InputControl ctrl = null;
            foreach (var c in Bound())
            {
                var m = c.EvaluateMagnitude();
                if (ctrl == null || m > mag) { best = c.ReadValueAsObject(); mag = m; ctrl = c; }
            }
            return (best, mag, ctrl);
        }

        internal void Evaluate()
        {
            if (!m_Enabled) return;
            var (v, mag, ctrl) = Sample();
            bool pressed = mag >= InputSystem.PressPoint;
            int frame = Time.frameCount;
            bool wasPressed = m_Pressed;
            m_Pressed = pressed;
            if (pressed && !wasPressed) m_PressedFrame = frame;
            if (!pressed && wasPressed) m_ReleasedFrame = frame;
            if (type == InputActionType.Button)
            {
                m_Value = mag > 0f ? v : null; m_Magnitude = mag; activeControl = mag > 0f ? ctrl : null;
                if (pressed && !wasPressed) { m_PerformedFrame = frame; Fire(started, InputActionPhase.Started); if (m_Enabled) Fire(performed, InputActionPhase.Performed); }
                else if (!pressed && wasPressed && phase == InputActionPhase.Performed) { Fire(canceled, InputActionPhase.Canceled); if (m_Enabled) phase = InputActionPhase.Waiting; }
                return;
            }
            bool actuated = mag > 0f;
            bool changed = !Equals(v, m_Value) && (actuated || m_Magnitude > 0f);
            var prevMag = m_Magnitude;
            m_Value = actuated || type == InputActionType.PassThrough ? v : null; m_Magnitude = mag; activeControl = actuated ? ctrl : null;
            if (type == InputActionType.PassThrough)
            {
                if (changed) { m_PerformedFrame = frame; Fire(performed, InputActionPhase.Performed); }
                return;
            }
            if (actuated && prevMag <= 0f) { m_PerformedFrame = frame; Fire(started, InputActionPhase.Started); if (m_Enabled) Fire(performed, InputActionPhase.Performed); }
            else if (actuated && changed) { m_PerformedFrame = frame; Fire(performed, InputActionPhase.Performed); }
            else if (!actuated && prevMag > 0f) { Fire(canceled, InputActionPhase.Canceled); if (m_Enabled) phase = InputActionPhase.Waiting; }
        }

        void Fire(Action<CallbackContext> handlers, InputActionPhase p)
        {
            phase = p;
            if (handlers == null) return;
            var ctx = new CallbackContext(this, p);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (m_Value == null) return default;
            if (m_Value is TValue t) return t;
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{this}' (its control '{activeControl}' has value type '{m_Value.GetType().Name}').");
        }
        public bool IsPressed() => m_Enabled && m_Pressed;
        public bool WasPressedThisFrame() => m_Enabled && m_PressedFrame == Time.frameCount;

        public readonly partial struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputActionPhase m_Phase;
            internal CallbackContext(InputAction action, InputActionPhase phase) { m_Action = action; m_Phase = phase; }
            public InputAction action => m_Action;
            public override string ToString() => $"{{ action={m_Action} phase={m_Phase} }}";
        }
    }

    public partial class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public IReadOnlyList<InputDevice> devices { get; set; }
        public bool enabled => m_Actions.Any(a => a.enabled);

        internal InputActionMap(string name) { this.name = name; }

        internal InputAction AddAction(string name, InputActionType type)
        {
            if (FindAction(name) != null) throw new InvalidOperationException($"Action '{name}' already exists in map '{this.name}'.");
            var a = new InputAction(name, type) { actionMap = this };
            m_Actions.Add(a);
            return a;
        }

        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Only names are compared, ignoring case, so an action ID, which Unity's FindAction
            // also accepts, gives null here, or the exception when throwIfNotFound is set.
            foreach (var a in m_Actions)
                if (string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)) return a;
            if (throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'.", nameof(actionNameOrId));
            return null;
        }
        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name;
    }

    public partial class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> m_Maps = new List<InputActionMap>();

        internal InputActionMap AddActionMap(string name)
        {
            if (FindActionMap(name) != null) throw new InvalidOperationException($"Action map '{name}' already exists.");
            var m = new InputActionMap(name) { asset = this };
            m_Maps.Add(m);
            return m;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            // As with actions, only map names match here; a map ID, which Unity also accepts,
            // finds nothing.
            foreach (var m in m_Maps)
                if (string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase)) return m;
            if (throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'.", nameof(nameOrId));
            return null;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            InputAction found = null;
            if (slash >= 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else foreach (var m in m_Maps) if ((found = m.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'.", nameof(actionNameOrId));
            return found;
        }
        public void Enable() { foreach (var m in m_Maps) m.Enable(); }

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            foreach (var m in m_Maps) m.Disable();
            m_Maps.Clear();
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var root = doc.RootElement;
            name = Str(root, "name") ?? name;
            if (!root.TryGetProperty("maps", out var maps)) return;
            foreach (var jm in maps.EnumerateArray())
            {
                var map = AddActionMap(Str(jm, "name"));
                if (jm.TryGetProperty("actions", out var acts))
                    foreach (var ja in acts.EnumerateArray())
                    {
                        var t = Enum.TryParse<InputActionType>(Str(ja, "type") ?? "Button", true, out var at) ? at : InputActionType.Button;
                        map.AddAction(Str(ja, "name"), t);
                    }
                if (jm.TryGetProperty("bindings", out var binds))
                    foreach (var jb in binds.EnumerateArray())
                    {
                        // Only path, action and isComposite are read from each binding. Ids,
                        // interactions, processors, groups, isPartOfComposite and the asset's
                        // control schemes are ignored here, while Unity's loader keeps them.
                        var b = new InputBinding
                        {
                            path = Str(jb, "path"), action = Str(jb, "action"),
                            isComposite = jb.TryGetProperty("isComposite", out var ic) && ic.ValueKind == JsonValueKind.True,
                        };
                        var action = map.FindAction(b.action ?? "");
                        if (action == null) { Debug.LogWarning($"Input binding '{b.path}' names unknown action '{b.action}' in map '{map.name}'."); continue; }
                        action.m_Bindings.Add(b);
                    }
            }
        }

        static string Str(JsonElement e, string prop) => e.ValueKind == JsonValueKind.Object && e.TryGetProperty(prop, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
    }
}
