// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components and their lifecycle messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead."); return; }
            if (this is Behaviour b) { b.CallDisable(); b.CallDestroy(); }
            m_GameObject?.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public partial class Behaviour : Component
    {
        bool m_Enabled = true;
        internal bool m_Awoken, m_EnableCalled, m_Started, m_DestroyCalled;
        public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; RefreshLifecycle(); } }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed;

        internal void RefreshLifecycle()
        {
            if (m_Destroyed || m_GameObject == null) return;
            bool active = PlayerLoop.s_SceneAwake && m_GameObject.IsLive && m_GameObject.activeInHierarchy;
            if (active && !m_Awoken)
            {
                m_Awoken = true;
                OnLifecycle("Awake");
                if (m_Destroyed) return;
                active = m_GameObject.IsLive && m_GameObject.activeInHierarchy;
            }
            bool en = active && m_Enabled;
            if (en && !m_EnableCalled) { m_EnableCalled = true; PlayerLoop.s_Behaviours.Add(this); OnLifecycle("OnEnable"); }
            else if (!en && m_EnableCalled) CallDisable();
        }

        internal void CallDisable()
        {
            if (!m_EnableCalled) return;
            m_EnableCalled = false;
            PlayerLoop.s_Behaviours.Remove(this);
            OnLifecycle("OnDisable");
        }

        internal void CallDestroy()
        {
            if (!m_Awoken || m_DestroyCalled) return;
            m_DestroyCalled = true;
            OnLifecycle("OnDestroy");
        }

        internal virtual void OnLifecycle(string message) { }
    }

    public partial class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMessage(Type type, string message)
        {
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue((type, message), out var mi)) return mi;
                for (var t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return s_Messages[(type, message)] = mi;
            }
        }

        internal bool SendMessageNow(string message)
        {
            var mi = FindMessage(GetType(), message);
            if (mi == null) return false;
            // The return value is dropped, so a Start or other message declared as returning
            // IEnumerator never runs its body here. Unity runs such a Start as a coroutine.
            try { mi.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal override void OnLifecycle(string message) => SendMessageNow(message);
    }
}
