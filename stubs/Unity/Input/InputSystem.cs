// Stand-in for UnityEngine.InputSystem.InputSystem: devices, project-wide actions, per-frame update and the feed used by the console and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static partial class InputSystem
    {
        internal const float PressPoint = 0.5f;
        static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        static readonly List<InputAction> s_Actions = new List<InputAction>();
        static readonly List<ButtonControl> s_AutoRelease = new List<ButtonControl>();
        static InputActionAsset s_ProjectActions;
        static bool s_ProjectActionsLoaded;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        /// <summary>
        /// Reading this list first creates the default keyboard and mouse, which Unity's devices
        /// property does not do.
        /// </summary>
        public static IReadOnlyList<InputDevice> devices { get { EnsureDevices(); return s_Devices.ToArray(); } }

        public static InputActionAsset actions
        {
            get
            {
                if (!s_ProjectActionsLoaded)
                {
                    s_ProjectActionsLoaded = true;
                    var file = FindProjectActionsFile();
                    if (file != null)
                    {
                        s_ProjectActions = InputActionAsset.FromJson(File.ReadAllText(file));
                        if (string.IsNullOrEmpty(s_ProjectActions.name)) s_ProjectActions.name = Path.GetFileNameWithoutExtension(file);
                        s_ProjectActions.Enable();
                    }
                }
                return s_ProjectActions;
            }
            set { s_ProjectActions = value; s_ProjectActionsLoaded = true; }
        }

        // The project's actions file is copied beside the program (the engine keeps it in the project settings).
        internal static string FindProjectActionsFile()
        {
            try
            {
                return Directory.EnumerateFiles(AppContext.BaseDirectory, "*.inputactions", SearchOption.AllDirectories)
                    .OrderBy(f => Path.GetFileName(f) == "InputSystem_Actions.inputactions" ? 0 : 1).ThenBy(f => f.Length).FirstOrDefault();
            }
            catch (Exception) { return null; }
        }

        static bool s_DevicesCreated;
        internal static void EnsureDevices()
        {
            if (s_DevicesCreated) return;
            s_DevicesCreated = true;
            AddDevice(new Keyboard());
            AddDevice(new Mouse());
        }


        public static void AddDevice(InputDevice device)
        {
            if (device == null || s_Devices.Contains(device)) return;
            s_Devices.Add(device);
            device.added = true;
            device.MakeCurrent();
            // A mouse whose position is still at the origin is moved to the screen centre here,
            // which Unity's AddDevice does not do.
            if (device is Mouse m && m.position.ReadValue() == Vector2.zero) m.position.SetNow(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            RaiseDeviceChange(device, InputDeviceChange.Added);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!s_Devices.Remove(device)) return;
            device.added = false;
            if (Keyboard.current == device) Keyboard.current = null;
            if (Mouse.current == device) Mouse.current = null;
            if (Pointer.current == device) Pointer.current = null;
            s_Devices.LastOrDefault(d => d.GetType() == device.GetType())?.MakeCurrent();
            RaiseDeviceChange(device, InputDeviceChange.Removed);
        }

        static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            if (onDeviceChange == null) return;
            foreach (Action<InputDevice, InputDeviceChange> h in onDeviceChange.GetInvocationList())
            {
                try { h(device, change); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Register(InputAction action) { if (!s_Actions.Contains(action)) s_Actions.Add(action); }

        internal static IEnumerable<InputControl> Resolve(string path)
        {
            EnsureDevices();
            // Only paths of the form <Layout>/child/... resolve here. Unity also resolves paths
            // that start with a device name, usages in braces and wildcards, all of which give no
            // controls in this stub.
            if (!path.StartsWith("<")) yield break;
            int close = path.IndexOf('>');
            if (close < 0) yield break;
            var layout = path.Substring(1, close - 1);
            var rest = path.Substring(close + 1).TrimStart('/');
            foreach (var d in s_Devices)
                if (d.MatchesLayout(layout))
                {
                    var c = rest.Length == 0 ? d : d.TryGetChildControl(rest);
                    if (c != null) yield return c;
                }
        }

        internal static void UpdateFrame()
        {
            EnsureDevices();
            foreach (var d in s_Devices.ToArray()) d.Latch();
            foreach (var b in s_AutoRelease) b.m_Pending = 0f;
            s_AutoRelease.Clear();
            foreach (var a in s_Actions.ToArray()) a.Evaluate();
            UI.InputSystemUIInputModule.ProcessAll();
        }

        static ButtonControl FindButton(string control)
        {
            EnsureDevices();
            if (string.IsNullOrWhiteSpace(control)) return null;
            if (control.StartsWith("<")) return Resolve(control).OfType<ButtonControl>().FirstOrDefault();
            foreach (var d in s_Devices)
                if (d.TryGetChildControl(control) is ButtonControl b) return b;
            return null;
        }

        public static bool KeyDown(string control)
        {
            var b = FindButton(control);
            if (b == null) return false;
            s_AutoRelease.Remove(b);
            b.m_Pending = 1f;
            return true;
        }

        public static bool KeyUp(string control)
        {
            var b = FindButton(control);
            if (b == null) return false;
            s_AutoRelease.Remove(b);
            b.m_Pending = 0f;
            return true;
        }

        public static bool Press(string control)
        {
            if (!KeyDown(control)) return false;
            s_AutoRelease.Add(FindButton(control));
            return true;
        }

        public static void MouseDelta(float dx, float dy)
        {
            EnsureDevices();
            var m = Mouse.current;
            if (m == null) return;
            m.delta.Accumulate(dx, dy);
            if (Cursor.lockState != CursorLockMode.Locked)
            {
                var p = m.position.ReadValue();
                m.position.SetPending(new Vector2(Math.Clamp(p.x + dx, 0, Screen.width), Math.Clamp(p.y + dy, 0, Screen.height)));
            }
        }

        internal static void ResetStatics()
        {
            foreach (var a in s_Actions.ToArray()) a.Disable();
            s_Actions.Clear();
            s_Devices.Clear();
            s_DevicesCreated = false;
            s_AutoRelease.Clear();
            Keyboard.current = null; Mouse.current = null; Pointer.current = null;
            s_ProjectActions = null; s_ProjectActionsLoaded = false;
            onDeviceChange = null;
            UI.InputSystemUIInputModule.s_Modules.Clear();
        }
    }
}
