// Stand-in for UnityEngine.UIElements.VisualElement: tree, names/classes, styles, enabled state, focus, callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UIElements.Experimental;

namespace UnityEngine.UIElements
{
    public abstract partial class CallbackEventHandler : IEventHandler
    {
        sealed class Entry { public Type type; public Delegate callback; public object userArgs; public Action<EventBase> invoke; public TrickleDown phase; }
        List<Entry> m_Callbacks;

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown) where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null) throw new ArgumentException("callback parameter is null");
            m_Callbacks ??= new List<Entry>();
            if (m_Callbacks.Any(c => c.type == typeof(TEventType) && c.phase == useTrickleDown && c.userArgs == null && Equals(c.callback, callback))) return;
            m_Callbacks.Add(new Entry { type = typeof(TEventType), callback = callback, phase = useTrickleDown, invoke = e => callback((TEventType)e) });
        }

        public virtual void SendEvent(EventBase e) => EventDispatcher.Dispatch(e, this as VisualElement);
        void IEventHandler.HandleEvent(EventBase evt) => HandleEventCallbacks(evt, evt.propagationPhase == PropagationPhase.TrickleDown ? TrickleDown.TrickleDown : TrickleDown.NoTrickleDown);

        internal void HandleEventCallbacks(EventBase evt, TrickleDown phase)
        {
            if (m_Callbacks == null) return;
            var t = evt.GetType();
            foreach (var c in m_Callbacks.ToArray())
            {
                if (c.phase != phase || !c.type.IsAssignableFrom(t)) continue;
                c.invoke(evt);
                if (evt.isImmediatePropagationStopped) break;
            }
        }

        [EventInterest(EventInterestOptions.Inherit)]
        protected virtual void HandleEventTrickleDown(EventBase evt) { }
        [EventInterest(EventInterestOptions.Inherit)]
        protected virtual void HandleEventBubbleUp(EventBase evt) { }
        [EventInterest(EventInterestOptions.Inherit)]
        protected virtual void ExecuteDefaultActionAtTarget(EventBase evt) { }
        [EventInterest(EventInterestOptions.Inherit)]
        protected virtual void ExecuteDefaultAction(EventBase evt) { }

        internal void InvokeTrickleDown(EventBase evt)
        {
            HandleEventTrickleDown(evt);
            if (!evt.isImmediatePropagationStopped) HandleEventCallbacks(evt, TrickleDown.TrickleDown);
        }
        internal void InvokeBubbleUp(EventBase evt)
        {
            HandleEventCallbacks(evt, TrickleDown.NoTrickleDown);
            if (!evt.isImmediatePropagationStopped) HandleEventBubbleUp(evt);
        }
        internal void InvokeDefaultActions(EventBase evt)
        {
            ExecuteDefaultActionAtTarget(evt);
            ExecuteDefaultAction(evt);
        }
    }

    public abstract partial class Focusable : CallbackEventHandler
    {
        bool m_Focusable;
        public virtual bool focusable { get => m_Focusable; set => m_Focusable = value; }
        public int tabIndex { get; set; }
        public virtual bool canGrabFocus => focusable;
        public abstract FocusController focusController { get; }
        public virtual void Focus() => focusController?.SwitchFocus(canGrabFocus ? this : null, this);
        public virtual void Blur() { if (focusController?.focusedElement == this) focusController.SwitchFocus(null, null); }
    }

    /// <summary>
    /// The interface is empty here, while Unity's IPanel exposes members such as visualTree,
    /// focusController and Pick; code holding an IPanel from this stub can only compare it, as
    /// SwitchFocus does.
    /// </summary>
    public interface IPanel
    {
    }

    sealed class Panel : IPanel
    {
        public VisualElement visualTree { get; }
        public FocusController focusController { get; }
        internal Panel()
        {
            focusController = new FocusController(this);
            visualTree = new VisualElement { name = "PanelRoot", focusable = false };
            visualTree.SetPanel(this);
        }
    }

    public class FocusController
    {
        readonly IPanel m_Panel;
        internal FocusController(IPanel panel) { m_Panel = panel; }
        public Focusable focusedElement { get; private set; }
        public void IgnoreEvent(EventBase evt) { if (evt != null) evt.ignoredByFocus = true; }

        internal void SwitchFocus(Focusable next, Focusable requester)
        {
            if (next == focusedElement) return;
            var previous = focusedElement;
            if (next is VisualElement ve && (ve.panel != m_Panel || !ve.enabledInHierarchy)) return;
            if (previous is VisualElement p)
            {
                focusedElement = null;
                p.SendEvent(FocusEventBase<BlurEvent>.GetPooled(p, next));
                p.SendEvent(FocusEventBase<FocusOutEvent>.GetPooled(p, next));
            }
            focusedElement = next;
            VisualElement.StyleVersionChanged();
            if (next is VisualElement n)
            {
                n.SendEvent(FocusEventBase<FocusInEvent>.GetPooled(n, previous));
                n.SendEvent(FocusEventBase<FocusEvent>.GetPooled(n, previous));
            }
        }

        internal void ElementDetached(VisualElement ve)
        {
            for (var f = focusedElement as VisualElement; f != null; f = f.hierarchy.parent)
                if (f == ve) { focusedElement = null; return; }
        }
    }

    public partial class VisualElement : Focusable, IExperimentalFeatures, ITransitionAnimations
    {
        readonly List<VisualElement> m_Children = new List<VisualElement>();
        VisualElement m_Parent;
        Panel m_Panel;
        string m_Name;
        readonly List<string> m_Classes = new List<string>();
        bool m_EnabledSelf = true;
        InlineStyle m_InlineStyle;
        ResolvedStyle m_ResolvedStyle;
        internal readonly List<StyleSheet> m_StyleSheets = new List<StyleSheet>();

        public VisualElement() { }

        public string name { get => m_Name; set { m_Name = value; StyleVersionChanged(); } }
        public object userData { get; set; }
        /// <summary>
        /// pickingMode and usageHints are only stored: this stub has no position picking or
        /// renderer for them to steer, unlike Unity, where they affect which element receives
        /// pointer events and how it is drawn.
        /// </summary>
        public PickingMode pickingMode { get; set; }
        public UsageHints usageHints { get; set; }
        public virtual VisualElement contentContainer => this;
        public VisualElement parent => m_Parent;
        public IPanel panel => m_Panel;
        public Hierarchy hierarchy => new Hierarchy(this);
        public IStyle style => m_InlineStyle ??= new InlineStyle();
        public IResolvedStyle resolvedStyle => m_ResolvedStyle ??= new ResolvedStyle(this);
        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);
        public IExperimentalFeatures experimental => this;
        ITransitionAnimations IExperimentalFeatures.animation => this;
        public override FocusController focusController => m_Panel?.focusController;
        public override bool canGrabFocus => focusable && m_Panel != null && enabledInHierarchy && visible && IsDisplayedInHierarchy();

        // ---- hierarchy ----
        public struct Hierarchy
        {
            readonly VisualElement m_Owner;
            internal Hierarchy(VisualElement owner) { m_Owner = owner; }
            public VisualElement parent => m_Owner.m_Parent;
            public int childCount => m_Owner.m_Children.Count;
            public void Add(VisualElement child) => Insert(childCount, child);
            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentException("Cannot insert null child");
                if (child == m_Owner) throw new ArgumentException("Cannot insert element as its own child");
                for (var a = m_Owner; a != null; a = a.m_Parent) if (a == child) throw new ArgumentException("Cannot insert an ancestor as a child");
                if (child.m_Parent == m_Owner)
                {
                    var old = m_Owner.m_Children.IndexOf(child);
                    m_Owner.m_Children.RemoveAt(old);
                    if (old < index) index--;
                    m_Owner.m_Children.Insert(Math.Min(index, m_Owner.m_Children.Count), child);
                    return;
                }
                child.RemoveFromHierarchy();
                m_Owner.m_Children.Insert(index, child);
                child.m_Parent = m_Owner;
                StyleVersionChanged();
                if (m_Owner.m_Panel != null) child.SetPanel(m_Owner.m_Panel);
            }
            public void Remove(VisualElement child)
            {
                if (child == null || child.m_Parent != m_Owner) throw new ArgumentException("This VisualElement is not my child");
                RemoveAt(m_Owner.m_Children.IndexOf(child));
            }
            public void RemoveAt(int index)
            {
                var child = m_Owner.m_Children[index];
                m_Owner.m_Children.RemoveAt(index);
                child.m_Parent = null;
                StyleVersionChanged();
                if (child.m_Panel != null) child.SetPanel(null);
            }
            public void Clear() { while (childCount > 0) RemoveAt(childCount - 1); }
        }

        public void Add(VisualElement child)
        {
            var c = contentContainer;
            if (c == this) hierarchy.Add(child); else c?.Add(child);
        }
        public void Insert(int index, VisualElement element)
        {
            var c = contentContainer;
            if (c == this) hierarchy.Insert(index, element); else c?.Insert(index, element);
        }
        public void Remove(VisualElement element)
        {
            var c = contentContainer;
            if (c == this) hierarchy.Remove(element); else c?.Remove(element);
        }
        public void Clear()
        {
            var c = contentContainer;
            if (c == this) hierarchy.Clear(); else c?.Clear();
        }
        public bool Contains(VisualElement child) { for (var e = child; e != null; e = e.m_Parent) if (e.m_Parent == this) return true; return false; }
        public void RemoveFromHierarchy() { if (m_Parent != null) m_Parent.hierarchy.Remove(this); }
        internal List<VisualElement> HierarchyChildren => m_Children;

        internal void SetPanel(Panel p)
        {
            if (m_Panel == p) return;
            var old = m_Panel;
            if (p == null) old.focusController.ElementDetached(this);
            m_Panel = p;
            if (p == null) ResetTransitionState();
            foreach (var c in m_Children.ToArray()) c.SetPanel(p);
            if (p != null) { var e = AttachToPanelEvent.GetPooled(); e.originPanel = old; e.destinationPanel = p; SendEvent(e); }
            else { var e = DetachFromPanelEvent.GetPooled(); e.originPanel = old; SendEvent(e); }
        }

        // ---- classes ----
        public void AddToClassList(string className)
        {
            if (string.IsNullOrEmpty(className) || m_Classes.Contains(className)) return;
            m_Classes.Add(className); StyleVersionChanged();
        }
        public void RemoveFromClassList(string className) { if (m_Classes.Remove(className)) StyleVersionChanged(); }
        public void EnableInClassList(string className, bool enable) { if (enable) AddToClassList(className); else RemoveFromClassList(className); }
        public bool ClassListContains(string className) => m_Classes.Contains(className);
        public bool enabledInHierarchy { get { for (var e = this; e != null; e = e.m_Parent) if (!e.m_EnabledSelf) return false; return true; } }
        public void SetEnabled(bool value)
        {
            if (m_EnabledSelf == value) return;
            m_EnabledSelf = value; StyleVersionChanged();
            if (!value && focusController?.focusedElement is VisualElement f && (f == this || Contains(f))) f.Blur();
        }
        public bool visible
        {
            get => resolvedStyle.visibility == Visibility.Visible;
            set => style.visibility = value ? Visibility.Visible : Visibility.Hidden;
        }
        internal bool IsDisplayedInHierarchy() { for (var e = this; e != null; e = e.m_Parent) if (e.Computed("display", DisplayStyle.Flex) == DisplayStyle.None) return false; return true; }

        public void StretchToParentSize()
        {
            style.position = Position.Absolute;
            style.left = 0; style.top = 0; style.right = 0; style.bottom = 0;
        }

        internal virtual string UserInput(string text) => null;
    }

    public struct VisualElementStyleSheetSet
    {
        readonly VisualElement m_Element;
        internal VisualElementStyleSheetSet(VisualElement e) { m_Element = e; }
        /// <summary>
        /// Add is the only member of this stub's set, while Unity's style sheet set also offers
        /// Remove, Clear, Contains and a count; a sheet that is already present is skipped without
        /// bumping the style version.
        /// </summary>
        public void Add(StyleSheet sheet) { if (sheet == null) throw new ArgumentNullException(nameof(sheet)); if (!m_Element.m_StyleSheets.Contains(sheet)) { m_Element.m_StyleSheets.Add(sheet); VisualElement.StyleVersionChanged(); } }
    }

    /// <summary>
    /// The matches are gathered eagerly when Query is called, so elements added afterwards are
    /// missing from ToList, and ToList is the only operation offered, unlike Unity's builder, which
    /// searches when it is evaluated and offers ForEach, First and further filters.
    /// </summary>
    public struct UQueryBuilder<T> where T : VisualElement
    {
        readonly List<T> m_Results;
        internal UQueryBuilder(List<T> results) { m_Results = results; }
        public List<T> ToList() => new List<T>(m_Results);
    }

    public static class UQueryExtensions
    {
        static void Collect<T>(VisualElement e, string name, string className, List<T> results, bool firstOnly) where T : VisualElement
        {
            if (firstOnly && results.Count > 0) return;
            if (e is T t && (name == null || e.name == name) && (className == null || e.ClassListContains(className))) results.Add(t);
            foreach (var c in e.HierarchyChildren.ToArray()) Collect(c, name, className, results, firstOnly);
        }
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            var l = new List<T>(); Collect(e, name, className, l, true); return l.Count > 0 ? l[0] : null;
        }
        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            var l = new List<T>(); Collect(e, name, className, l, false); return new UQueryBuilder<T>(l);
        }
    }

    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }
}
