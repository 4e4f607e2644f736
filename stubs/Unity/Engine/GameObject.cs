// Stand-in for UnityEngine.GameObject: component container living in a scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneData m_Scene;
        bool m_ActiveSelf = true;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManager.MainScene;
            s_All.Add(this);
            transform = new Transform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        public Scene scene => new Scene(m_Scene);
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsLive => !m_Destroyed && m_Scene != null && m_Scene == SceneManager.s_Main;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshLifecycleTree();
        }

        internal void RefreshLifecycleTree()
        {
            foreach (var c in m_Components.ToArray()) if (c is Behaviour b) b.RefreshLifecycle();
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.RefreshLifecycleTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // A destroyed GameObject throws InvalidOperationException here, whereas Unity reports
            // the access to a destroyed object with a MissingReferenceException.
            if (m_Destroyed) throw new InvalidOperationException("The GameObject has been destroyed.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"Cannot add component of type {type}.");
            if (type == typeof(Transform)) return transform;
            foreach (var req in RequiredTypes(type))
                if (GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b) b.RefreshLifecycle();
            return c;
        }

        static IEnumerable<Type> RequiredTypes(Type type)
        {
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var a in t.GetCustomAttributes(typeof(RequireComponent), false))
                {
                    foreach (var f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.FieldType == typeof(Type) && f.GetValue(a) is Type rt) yield return rt;
                }
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            var comps = m_Components.ToArray();
            foreach (var c in comps) if (c is Behaviour b) b.CallDisable();
            foreach (var c in comps) if (c is Behaviour b) b.CallDestroy();
            foreach (var c in comps) c.m_Destroyed = true;
            transform.m_Parent?.m_Children.Remove(transform);
            transform.m_Parent = null;
            s_All.Remove(this);
            m_Destroyed = true;
        }

        internal static void DestroyAll()
        {
            while (s_All.Count > 0)
            {
                var root = s_All[s_All.Count - 1];
                while (root.transform.m_Parent != null) root = root.transform.m_Parent.gameObject;
                root.DestroyNow();
            }
        }
    }
}
