// Stand-in for UnityEngine.UIElements style resolution, transitions and layout (elements fill their parent).
using System;
using System.Collections.Generic;
using UnityEngine.UIElements.Experimental;

namespace UnityEngine.UIElements
{
    public partial class VisualElement
    {
        static int s_StyleVersion;
        int m_RuleVersion = -1;
        Dictionary<string, object> m_RuleValues;
        Rect m_Layout = new Rect(float.NaN, float.NaN, float.NaN, float.NaN);

        float m_ShownOpacity = float.NaN, m_OpacityTarget = float.NaN;
        float m_TrFrom, m_TrTo, m_TrElapsed, m_TrDuration, m_TrDelay;
        EasingMode m_TrEasing;
        bool m_TrRunning;

        internal static void StyleVersionChanged() => s_StyleVersion++;

        public Rect layout => m_Layout;
        public Rect worldBound
        {
            get
            {
                // Only the layout offsets of the element and its ancestors are added up here,
                // while Unity's worldBound also applies each element's transform (translate,
                // scale, rotate), which this stub ignores.
                float x = 0, y = 0;
                for (var e = this; e != null; e = e.m_Parent) { if (!float.IsNaN(e.m_Layout.x)) { x += e.m_Layout.x; y += e.m_Layout.y; } }
                return new Rect(x, y, m_Layout.width, m_Layout.height);
            }
        }

        Dictionary<string, object> RuleValues()
        {
            if (m_RuleVersion == s_StyleVersion && m_RuleValues != null) return m_RuleValues;
            m_RuleValues = StyleSheet.Match(this);
            m_RuleVersion = s_StyleVersion;
            return m_RuleValues;
        }

        internal bool TryGetComputed(string prop, out object value)
        {
            if (m_InlineStyle != null && m_InlineStyle.values.TryGetValue(prop, out value)) return true;
            return RuleValues().TryGetValue(prop, out value);
        }

        internal T Computed<T>(string prop, T def) => TryGetComputed(prop, out var v) && v is T t ? t : def;

        internal Visibility ResolvedVisibility()
        {
            for (var e = this; e != null; e = e.m_Parent) if (e.TryGetComputed("visibility", out var v) && v is Visibility vis) return vis;
            return Visibility.Visible;
        }

        internal Color ResolvedColor()
        {
            for (var e = this; e != null; e = e.m_Parent) if (e.TryGetComputed("color", out var v) && v is Color c) return c;
            return new Color(0, 0, 0, 1);
        }

        // An element outside a panel has no resolved style yet, so it reads the default.
        internal float ResolvedOpacity() => m_Panel == null ? 1f : !float.IsNaN(m_ShownOpacity) ? m_ShownOpacity : Computed("opacity", 1f);

        internal void ResetTransitionState() { m_ShownOpacity = m_OpacityTarget = float.NaN; m_TrRunning = false; }

        bool TransitionFor(string prop, out float duration, out float delay, out EasingMode easing)
        {
            duration = delay = 0; easing = EasingMode.Ease;
            if (!(Computed<string[]>("transition-property", null) is { } props)) return false;
            var durations = Computed("transition-duration", new[] { 0f });
            var delays = Computed("transition-delay", new[] { 0f });
            var easings = Computed("transition-timing-function", new[] { EasingMode.Ease });
            for (var i = 0; i < props.Length; i++)
            {
                if (props[i] != prop && props[i] != "all") continue;
                duration = durations.Length > 0 ? durations[i % durations.Length] : 0;
                delay = delays.Length > 0 ? delays[i % delays.Length] : 0;
                easing = easings.Length > 0 ? easings[i % easings.Length] : EasingMode.Ease;
                return duration > 0;
            }
            return false;
        }

        // One frame of style transitions (opacity is the animated property); sends TransitionEndEvent.
        internal void UpdateTransitions(float dt, bool displayed)
        {
            // Opacity is the only property this stub transitions, while Unity runs transitions on
            // many other style properties as well; here those take their new value at once.
            var target = Computed("opacity", 1f);
            if (!displayed || float.IsNaN(m_ShownOpacity))
            {
                m_ShownOpacity = m_OpacityTarget = target; m_TrRunning = false;
                return;
            }
            if (target != m_OpacityTarget)
            {
                m_OpacityTarget = target;
                if (TransitionFor("opacity", out var dur, out var delay, out var ease))
                {
                    m_TrFrom = m_ShownOpacity; m_TrTo = target; m_TrElapsed = 0; m_TrDuration = dur; m_TrDelay = delay; m_TrEasing = ease; m_TrRunning = true;
                    SendTransitionEvent(TransitionRunEvent.GetPooled(), 0);
                    SendTransitionEvent(TransitionStartEvent.GetPooled(), 0);
                    return;
                }
                if (m_TrRunning) { m_TrRunning = false; SendTransitionEvent(TransitionCancelEvent.GetPooled(), m_TrElapsed); }
                m_ShownOpacity = target;
                return;
            }
            if (!m_TrRunning) return;
            m_TrElapsed += dt;
            var t = Math.Clamp((m_TrElapsed - m_TrDelay) / m_TrDuration, 0f, 1f);
            m_ShownOpacity = m_TrFrom + (m_TrTo - m_TrFrom) * Easing.Evaluate(m_TrEasing, t);
            if (t >= 1f)
            {
                m_ShownOpacity = m_TrTo; m_TrRunning = false;
                SendTransitionEvent(TransitionEndEvent.GetPooled(), m_TrDuration);
            }
        }

        void SendTransitionEvent<T>(T e, double elapsed) where T : TransitionEventBase<T>, new()
        {
            e.stylePropertyNames.list.Add(new StylePropertyName("opacity"));
            e.elapsedTime = elapsed;
            SendEvent(e);
        }

        // Lays this element out inside its parent's box; returns the elements whose rect changed.
        internal void UpdateLayout(Rect parentRect, List<(VisualElement, Rect, Rect)> changed)
        {
            Rect r;
            if (m_Parent == null) r = parentRect;
            else
            {
                // Each element is placed at its left/top inside its parent's box and, without a
                // width or height, fills that box minus the offsets, while Unity runs a flexbox
                // layout, so here siblings overlap instead of stacking in a column and margins,
                // padding and flex settings have no effect.
                float pw = parentRect.width, ph = parentRect.height;
                float L(string p, float size, float def) => TryGetComputed(p, out var v) && v is Length l ? l.Resolve(size) : def;
                var left = L("left", pw, 0); var top = L("top", ph, 0);
                var right = L("right", pw, 0); var bottom = L("bottom", ph, 0);
                var w = L("width", pw, float.NaN); var h = L("height", ph, float.NaN);
                if (float.IsNaN(w)) w = Math.Max(0, pw - left - right);
                if (float.IsNaN(h)) h = Math.Max(0, ph - top - bottom);
                r = new Rect(left, top, w, h);
            }
            if (r != m_Layout) { changed.Add((this, m_Layout, r)); m_Layout = r; }
            foreach (var c in m_Children.ToArray())
                if (c.Computed("display", DisplayStyle.Flex) != DisplayStyle.None) c.UpdateLayout(r, changed);
        }
    }
}
