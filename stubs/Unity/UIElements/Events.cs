// Stand-in for UnityEngine.UIElements events: EventBase, the event types, callbacks and the dispatcher.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.UIElements
{
    public enum PropagationPhase { None = 0, TrickleDown = 1, AtTarget = 2, DefaultActionAtTarget = 5, BubbleUp = 3, DefaultAction = 4 }
    public enum TrickleDown { NoTrickleDown = 0, TrickleDown = 1 }
    public enum EventInterestOptions { Inherit = 0, AllEventTypes = -1 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EventInterestAttribute : Attribute
    {
        /// <summary>
        /// Both constructors discard their arguments, so nothing records the declared event
        /// interests; Unity keeps them to decide which event types reach the method.
        /// </summary>
        public EventInterestAttribute(params Type[] eventTypes) { }
        public EventInterestAttribute(EventInterestOptions interests) { }
    }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public interface IEventHandler
    {
        void HandleEvent(EventBase evt);
    }

    public interface IPointerEvent { Vector3 position { get; } }
    public interface IMouseEvent { }
    public interface IKeyboardEvent { string key { get; } }
    public interface INavigationEvent { }
    public interface IFocusEvent { }
    public interface IChangeEvent { }
    public interface IPanelChangedEvent { }
    public interface ITransitionEvent { }

    public abstract class EventBase : IDisposable
    {
        static long s_NextTypeId;
        internal static long RegisterEventType() => Interlocked.Increment(ref s_NextTypeId);

        public virtual long eventTypeId => -1;
        public long timestamp { get; private set; }
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public bool bubbles { get; protected set; }
        public bool tricklesDown { get; protected set; }
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }
        public bool isDefaultPrevented { get; private set; }
        public bool dispatch { get; internal set; }
        internal bool reachedTarget;
        internal bool ignoredByFocus;

        protected EventBase() { Init(); }

        protected virtual void Init()
        {
            // The timestamp here is wall-clock UTC milliseconds since the epoch, not milliseconds
            // since application start as in Unity.
            timestamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            target = null; currentTarget = null; propagationPhase = PropagationPhase.None;
            bubbles = true; tricklesDown = true;
            isPropagationStopped = isImmediatePropagationStopped = isDefaultPrevented = false;
            dispatch = false; reachedTarget = false; ignoredByFocus = false;
        }

        public void StopPropagation() => isPropagationStopped = true;
        public void StopImmediatePropagation() { isPropagationStopped = true; isImmediatePropagationStopped = true; }
        /// <summary>
        /// Dispose is empty in this stub, while Unity's pooled events return themselves to their
        /// pool when disposed.
        /// </summary>
        public virtual void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        static readonly long s_TypeId = RegisterEventType();
        public override long eventTypeId => s_TypeId;
        /// <summary>
        /// Every call allocates a fresh event, which runs Init through the constructor; Unity
        /// instead hands out a reused instance from a per-type pool.
        /// </summary>
        public static T GetPooled() => new T();
    }

    public sealed class StylePropertyNameCollection : IEnumerable<StylePropertyName>
    {
        internal readonly List<StylePropertyName> list = new List<StylePropertyName>();
        public IEnumerator<StylePropertyName> GetEnumerator() => list.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public struct StylePropertyName : IEquatable<StylePropertyName>
    {
        readonly string m_Name;
        public StylePropertyName(string name) { m_Name = name; }
        public bool Equals(StylePropertyName o) => m_Name == o.m_Name;
        public override bool Equals(object o) => o is StylePropertyName n && Equals(n);
        public override int GetHashCode() => m_Name?.GetHashCode() ?? 0;
        public override string ToString() => m_Name;
    }

    public class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public Rect oldRect { get; internal set; }
        public Rect newRect { get; internal set; }
        protected override void Init() { base.Init(); bubbles = false; tricklesDown = false; }
        public static GeometryChangedEvent GetPooled(Rect oldRect, Rect newRect) { var e = GetPooled(); e.oldRect = oldRect; e.newRect = newRect; return e; }
    }

    public abstract class TransitionEventBase<T> : EventBase<T>, ITransitionEvent where T : TransitionEventBase<T>, new()
    {
        public StylePropertyNameCollection stylePropertyNames { get; } = new StylePropertyNameCollection();
        public double elapsedTime { get; internal set; }
    }
    public sealed class TransitionRunEvent : TransitionEventBase<TransitionRunEvent> { }
    public sealed class TransitionStartEvent : TransitionEventBase<TransitionStartEvent> { }
    public sealed class TransitionEndEvent : TransitionEventBase<TransitionEndEvent> { }
    public sealed class TransitionCancelEvent : TransitionEventBase<TransitionCancelEvent> { }

    public abstract class PanelChangedEventBase<T> : EventBase<T>, IPanelChangedEvent where T : PanelChangedEventBase<T>, new()
    {
        public IPanel originPanel { get; internal set; }
        public IPanel destinationPanel { get; internal set; }
        protected override void Init() { base.Init(); bubbles = false; tricklesDown = false; }
    }
    public class AttachToPanelEvent : PanelChangedEventBase<AttachToPanelEvent> { }
    public class DetachFromPanelEvent : PanelChangedEventBase<DetachFromPanelEvent> { }

    public abstract class FocusEventBase<T> : EventBase<T>, IFocusEvent where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; internal set; }
        public static T GetPooled(IEventHandler target, Focusable relatedTarget)
        {
            var e = GetPooled(); e.target = target; e.relatedTarget = relatedTarget; return e;
        }
    }
    public class FocusEvent : FocusEventBase<FocusEvent> { protected override void Init() { base.Init(); bubbles = false; } }
    public class BlurEvent : FocusEventBase<BlurEvent> { protected override void Init() { base.Init(); bubbles = false; } }
    public class FocusInEvent : FocusEventBase<FocusInEvent> { }
    public class FocusOutEvent : FocusEventBase<FocusOutEvent> { }

    public abstract class NavigationEventBase<T> : EventBase<T>, INavigationEvent where T : NavigationEventBase<T>, new() { }
    public class NavigationCancelEvent : NavigationEventBase<NavigationCancelEvent> { }
    public class NavigationSubmitEvent : NavigationEventBase<NavigationSubmitEvent> { }

    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int button { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public int clickCount { get; set; }
        public static T GetPooled(Vector3 position, int button = 0, int clickCount = 1)
        {
            // localPosition is set equal to the panel position and Dispatch never converts it; in
            // Unity it is expressed in the current target's local space.
            var e = GetPooled(); e.position = position; e.localPosition = position; e.button = button; e.clickCount = clickCount; return e;
        }
    }
    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>, IChangeEvent
    {
        public T previousValue { get; protected set; }
        public T newValue { get; protected set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            var e = GetPooled(); e.previousValue = previousValue; e.newValue = newValue; return e;
        }
    }

    // Propagation: trickle-down from the root to the target (HandleEventTrickleDown, then TrickleDown
    // callbacks), then bubble-up from the target to the root (callbacks, then HandleEventBubbleUp);
    // non-bubbling events only reach the target in the second pass; default actions on the target last.
    static class EventDispatcher
    {
        internal static bool IsUserInput(EventBase e) => e is IPointerEvent || e is IMouseEvent || e is IKeyboardEvent || e is INavigationEvent;

        internal static void Dispatch(EventBase evt, VisualElement target)
        {
            if (target == null) return;
            evt.target ??= target;
            evt.dispatch = true;
            if (IsUserInput(evt) && !target.enabledInHierarchy) { evt.dispatch = false; return; }
            var path = new List<VisualElement>();
            for (var e = target; e != null; e = e.hierarchy.parent) path.Add(e);
            path.Reverse();
            try
            {
                if (evt.tricklesDown)
                {
                    evt.propagationPhase = PropagationPhase.TrickleDown;
                    foreach (var e in path)
                    {
                        if (e == target) evt.reachedTarget = true;
                        evt.currentTarget = e;
                        e.InvokeTrickleDown(evt);
                        if (evt.isPropagationStopped) break;
                    }
                }
                if (!evt.isPropagationStopped)
                {
                    evt.propagationPhase = PropagationPhase.BubbleUp;
                    for (var i = path.Count - 1; i >= 0; i--)
                    {
                        var e = path[i];
                        if (e == target) evt.reachedTarget = true;
                        else if (!evt.bubbles) break;
                        evt.currentTarget = e;
                        e.InvokeBubbleUp(evt);
                        if (evt.isPropagationStopped) break;
                    }
                }
                if (!evt.isDefaultPrevented)
                {
                    evt.propagationPhase = PropagationPhase.DefaultActionAtTarget;
                    evt.currentTarget = target;
                    target.InvokeDefaultActions(evt);
                }
            }
            finally
            {
                evt.propagationPhase = PropagationPhase.None;
                evt.currentTarget = null;
                evt.dispatch = false;
            }
        }
    }
}
