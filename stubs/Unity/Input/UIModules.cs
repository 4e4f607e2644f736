// Stand-in for UnityEngine.EventSystems.EventSystem and UnityEngine.InputSystem.UI.InputSystemUIInputModule: UI navigation from input actions.
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current { get => s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; set { if (value != null) { s_Systems.Remove(value); s_Systems.Add(value); } } }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        protected virtual void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected virtual void OnDisable() => s_Systems.Remove(this);
        internal static void ResetStatics() => s_Systems.Clear();
    }

    public abstract partial class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>() ?? EventSystem.current;
    }
}

namespace UnityEngine.InputSystem.UI
{
    public partial class InputSystemUIInputModule : EventSystems.BaseInputModule
    {
        internal static readonly List<InputSystemUIInputModule> s_Modules = new List<InputSystemUIInputModule>();
        InputActionAsset m_Actions;
        public InputActionAsset actionsAsset { get => m_Actions ?? InputSystem.actions; set => m_Actions = value; }
        public InputAction cancelAction => actionsAsset?.FindAction("UI/Cancel");

        protected virtual void OnEnable() { if (!s_Modules.Contains(this)) s_Modules.Add(this); }
        protected virtual void OnDisable() => s_Modules.Remove(this);

        internal static void ProcessAll()
        {
            foreach (var m in s_Modules.ToArray()) m.Process();
        }

        internal void Process()
        {
            if (!isActiveAndEnabled) return;
            var es = eventSystem;
            if (es != null && !es.sendNavigationEvents) return;
            var cancel = cancelAction;
            if (cancel != null && cancel.enabled && cancel.WasPressedThisFrame()) UIRuntime.SendNavigationCancel();
        }
    }
}
