// Stand-in for the UI Toolkit panel/runtime: the screen panel, per-frame updates and the console's view of the UI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UIElements.Experimental;

namespace UnityEngine.UIElements
{
    internal static class UIRuntime
    {
        static Panel s_Panel;
        static readonly List<IValueAnimationUpdate> s_Animations = new List<IValueAnimationUpdate>();

        public static VisualElement Root => (s_Panel ??= new Panel()).visualTree;

        internal static void ResetStatics()
        {
            s_Animations.Clear();
            s_Panel = null;
        }

        internal static void AddAnimation(IValueAnimationUpdate a) { if (!s_Animations.Contains(a)) s_Animations.Add(a); }
        internal static void RemoveAnimation(IValueAnimationUpdate a) => s_Animations.Remove(a);

        public static void Update(float dt)
        {
            foreach (var a in s_Animations.ToArray()) a.Tick(dt * 1000f);
            if (s_Panel == null) return;
            UpdateTransitions(Root, dt, true);
            var screen = new Rect(0, 0, Screen.width, Screen.height);
            for (var pass = 0; pass < 8; pass++)
            {
                var changed = new List<(VisualElement e, Rect oldRect, Rect newRect)>();
                Root.UpdateLayout(screen, changed);
                if (changed.Count == 0) break;
                foreach (var (e, o, n) in changed) e.SendEvent(GeometryChangedEvent.GetPooled(o, n));
            }
        }

        static void UpdateTransitions(VisualElement e, float dt, bool displayed)
        {
            displayed &= e.Computed("display", DisplayStyle.Flex) != DisplayStyle.None;
            e.UpdateTransitions(dt, displayed);
            foreach (var c in e.HierarchyChildren.ToArray()) if (c.panel != null) UpdateTransitions(c, dt, displayed);
        }

        public static void SendNavigationCancel()
        {
            if (s_Panel == null) return;
            var target = s_Panel.focusController.focusedElement as VisualElement ?? Root;
            target.SendEvent(NavigationCancelEvent.GetPooled());
        }

        // ---- console view ----
        static readonly string[] s_TextProps = { "title", "text", "label", "description", "value" };

        static object Prop(VisualElement e, string name)
        {
            var p = e.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0 && x.CanRead);
            try { return p?.GetValue(e); } catch { return null; }
        }

        static string Show(object v) => v switch
        {
            null => null,
            string s => s.Replace("\r", "").Replace("\n", " / "),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString(),
        };

        static bool IsClickable(VisualElement e) => e.GetType().GetEvent("clicked") != null || e.GetType().Name.EndsWith("Button");
        static bool IsField(VisualElement e) => e.GetType().GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(INotifyValueChanged<>)) && !(e is TextElement);

        static float EffectiveOpacity(VisualElement e) { var o = 1f; for (var a = e; a != null; a = a.hierarchy.parent) o *= a.resolvedStyle.opacity; return o; }
        static bool Displayed(VisualElement e) => e.IsDisplayedInHierarchy();

        static string HiddenReason(VisualElement e)
        {
            if (!Displayed(e)) return "not displayed (display: none)";
            if (!e.visible) return "hidden";
            if (EffectiveOpacity(e) <= 0f) return "fully transparent";
            return null;
        }

        public static void Print(TextWriter w)
        {
            var root = Root;
            w.WriteLine($"screen {Screen.width}x{Screen.height}");
            var layers = root.HierarchyChildren.ToArray();
            for (var i = 0; i < layers.Length; i++)
            {
                if (!Displayed(layers[i])) continue;
                w.WriteLine(i == 0 ? "[layer 0: app]" : $"[layer {i}{(i == layers.Length - 1 ? ", top" : "")}]");
                PrintElement(w, layers[i], 1);
            }
        }

        static void PrintElement(TextWriter w, VisualElement e, int depth)
        {
            if (e.Computed("display", DisplayStyle.Flex) == DisplayStyle.None) return;
            var plain = (e.GetType() == typeof(VisualElement) || e is TemplateContainer) && string.IsNullOrEmpty(e.name);
            var childDepth = depth;
            if (!plain)
            {
                var line = new System.Text.StringBuilder(new string(' ', depth * 2));
                line.Append(e.GetType().Name);
                if (!string.IsNullOrEmpty(e.name)) line.Append(" #").Append(e.name);
                foreach (var p in s_TextProps)
                {
                    if (p == "value" && !IsField(e)) continue;
                    var v = Show(Prop(e, p));
                    if (p != "value" && string.IsNullOrEmpty(v)) continue;
                    line.Append(' ').Append(p).Append("=\"").Append(v).Append('"');
                }
                if (!e.enabledInHierarchy) line.Append(" [disabled]");
                if (e.resolvedStyle.visibility == Visibility.Hidden) line.Append(" [hidden]");
                var op = e.resolvedStyle.opacity;
                if (op < 1f) line.Append(" [opacity ").Append(op.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
                if (e.focusController?.focusedElement == e) line.Append(" [focused]");
                w.WriteLine(line.ToString());
                childDepth = depth + 1;
                if (IsClickable(e) || IsField(e)) return;
            }
            foreach (var c in e.HierarchyChildren.ToArray()) PrintElement(w, c, childDepth);
        }

        static IEnumerable<VisualElement> TopDown()
        {
            var layers = Root.HierarchyChildren.ToArray();
            for (var i = layers.Length - 1; i >= 0; i--)
                foreach (var e in layers[i].Query<VisualElement>().ToList()) yield return e;
        }

        static VisualElement Find(string nameOrLabel, bool byLabel)
        {
            var all = TopDown().ToList();
            var byName = all.Where(e => e.name == nameOrLabel).ToList();
            var pick = byName.FirstOrDefault(e => HiddenReason(e) == null) ?? byName.FirstOrDefault();
            if (pick != null || !byLabel) return pick;
            var labelled = all.Where(e => IsClickable(e) && (Show(Prop(e, "title")) == nameOrLabel || Show(Prop(e, "text")) == nameOrLabel)).ToList();
            return labelled.FirstOrDefault(e => HiddenReason(e) == null) ?? labelled.FirstOrDefault();
        }

        static string Describe(VisualElement e)
        {
            var t = Show(Prop(e, "title")) ?? Show(Prop(e, "text"));
            return e.GetType().Name + (string.IsNullOrEmpty(e.name) ? "" : " #" + e.name) + (string.IsNullOrEmpty(t) ? "" : $" \"{t}\"");
        }

        public static string Click(string nameOrLabel)
        {
            if (s_Panel == null) return "no UI on screen";
            var e = Find(nameOrLabel, true);
            if (e == null) return $"nothing named or labelled '{nameOrLabel}' on screen";
            if (!e.enabledInHierarchy) return $"{Describe(e)} is disabled; nothing happens";
            if (HiddenReason(e) is { } why) return $"{Describe(e)} is {why}; nothing happens";
            var b = e.worldBound;
            var pos = new Vector3(b.x + b.width / 2, b.y + b.height / 2, 0);
            var down = PointerDownEvent.GetPooled(pos);
            // The pointer and click events are sent straight to the element found by name or
            // label, not picked by screen position as in Unity's panel, so an element lying on top
            // of it does not intercept the click and its pickingMode is never consulted.
            e.SendEvent(down);
            if (down.reachedTarget && !down.ignoredByFocus && e.canGrabFocus) e.Focus();
            e.SendEvent(PointerUpEvent.GetPooled(pos));
            var click = ClickEvent.GetPooled(pos);
            e.SendEvent(click);
            return click.reachedTarget ? $"clicked {Describe(e)}" : $"click on {Describe(e)} was blocked (screen transition running)";
        }

        public static string Type(string name, string text)
        {
            if (s_Panel == null) return "no UI on screen";
            var e = Find(name, false);
            if (e == null) return $"no field named '{name}' on screen";
            if (!e.enabledInHierarchy) return $"{Describe(e)} is disabled; nothing typed";
            if (HiddenReason(e) is { } why) return $"{Describe(e)} is {why}; nothing typed";
            if (e.canGrabFocus) e.Focus();
            return e.UserInput(text ?? string.Empty) ?? $"{Describe(e)} is not a text or number field";
        }
    }
}
