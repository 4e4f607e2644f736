// Stand-in for UnityEngine.EventSystems.EventSystem and UnityEngine.InputSystem.UI.InputSystemUIInputModule: UI navigation from input actions.
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour { }

    public partial class EventSystem : UIBehaviour
    {
        public bool sendNavigationEvents { get; set; } = true;
    }

    public abstract partial class BaseInputModule : UIBehaviour { }
}

namespace UnityEngine.InputSystem.UI
{
    public partial class InputSystemUIInputModule : EventSystems.BaseInputModule
    {
        internal static readonly List<InputSystemUIInputModule> s_Modules = new List<InputSystemUIInputModule>();

        protected virtual void OnEnable() { if (!s_Modules.Contains(this)) s_Modules.Add(this); }
        protected virtual void OnDisable() => s_Modules.Remove(this);

        internal static void ProcessAll()
        {
            foreach (var m in s_Modules.ToArray()) m.Process();
        }

        void Process()
        {
            if (!isActiveAndEnabled) return;
            var es = GetComponent<EventSystems.EventSystem>();
            if (es != null && !es.sendNavigationEvents) return;
            // Only cancel is handled, from the project-wide UI/Cancel action; Unity's module also
            // handles pointer, move and submit from its own assigned actions.
            var cancel = InputSystem.actions?.FindAction("UI/Cancel");
            if (cancel != null && cancel.enabled && cancel.WasPressedThisFrame()) UIRuntime.SendNavigationCancel();
        }
    }
}
