// Stand-in for UnityEngine.UIElements.StyleSheet: plain USS rules (type/.class/#name selectors, a few properties).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.UIElements
{
    public partial class StyleSheet
    {
        sealed class Compound { public string type, id; public List<string> classes = new List<string>(); public List<string> pseudo = new List<string>(); public bool childOf; }
        sealed class Selector { public List<Compound> parts = new List<Compound>(); public int specificity; }
        sealed class Rule { public List<Selector> selectors = new List<Selector>(); public Dictionary<string, object> props = new Dictionary<string, object>(); }

        readonly List<Rule> m_Rules = new List<Rule>();
        public string name { get; set; }
        public string path { get; private set; }

        public static StyleSheet LoadFromFile(string path)
        {
            var full = VisualTreeAsset.ResolvePath(path);
            var sheet = FromString(File.ReadAllText(full));
            sheet.path = full; sheet.name = Path.GetFileNameWithoutExtension(full);
            return sheet;
        }

        public static StyleSheet FromString(string uss)
        {
            var sheet = new StyleSheet();
            uss = Regex.Replace(uss, @"/\*.*?\*/", "", RegexOptions.Singleline);
            foreach (Match m in Regex.Matches(uss, @"([^{}]+)\{([^{}]*)\}"))
            {
                var rule = new Rule();
                foreach (var s in m.Groups[1].Value.Split(','))
                    if (ParseSelector(s.Trim()) is { } sel) rule.selectors.Add(sel);
                ParseDeclarations(m.Groups[2].Value, rule.props);
                if (rule.selectors.Count > 0) sheet.m_Rules.Add(rule);
            }
            return sheet;
        }

        static Selector ParseSelector(string text)
        {
            if (text.Length == 0) return null;
            var sel = new Selector();
            var childNext = false;
            foreach (var token in Regex.Split(text.Replace(">", " > "), @"\s+").Where(t => t.Length > 0))
            {
                if (token == ">") { childNext = true; continue; }
                var c = new Compound { childOf = childNext };
                childNext = false;
                foreach (Match p in Regex.Matches(token, @"([.#:]?)([A-Za-z0-9_\-*]+)"))
                {
                    var v = p.Groups[2].Value;
                    switch (p.Groups[1].Value)
                    {
                        case ".": c.classes.Add(v); sel.specificity += 10; break;
                        case "#": c.id = v; sel.specificity += 100; break;
                        case ":": c.pseudo.Add(v); sel.specificity += 10; break;
                        default: if (v != "*") { c.type = v; sel.specificity += 1; } break;
                    }
                }
                sel.parts.Add(c);
            }
            return sel;
        }

        internal static void ParseDeclarations(string text, Dictionary<string, object> props)
        {
            foreach (var decl in text.Split(';'))
            {
                var i = decl.IndexOf(':');
                if (i <= 0) continue;
                var prop = decl.Substring(0, i).Trim().ToLowerInvariant();
                var value = decl.Substring(i + 1).Trim();
                if (prop == "transition") { ParseTransitionShorthand(value, props); continue; }
                var parsed = ParseValue(prop, value);
                if (parsed != null) props[prop] = parsed;
            }
        }

        static void ParseTransitionShorthand(string value, Dictionary<string, object> props)
        {
            var names = new List<string>(); var durs = new List<float>(); var delays = new List<float>(); var eases = new List<EasingMode>();
            foreach (var item in value.Split(','))
            {
                string n = "all"; float? dur = null, delay = null; var ease = EasingMode.Ease;
                foreach (var tok in item.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (TryTime(tok, out var t)) { if (dur == null) dur = t; else delay = t; }
                    else if (TryEasing(tok, out var e)) ease = e;
                    else n = tok;
                }
                names.Add(n); durs.Add(dur ?? 0); delays.Add(delay ?? 0); eases.Add(ease);
            }
            props["transition-property"] = names.ToArray(); props["transition-duration"] = durs.ToArray();
            props["transition-delay"] = delays.ToArray(); props["transition-timing-function"] = eases.ToArray();
        }

        static bool TryTime(string s, out float seconds)
        {
            seconds = 0;
            if (s.EndsWith("ms") && float.TryParse(s[..^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var ms)) { seconds = ms / 1000f; return true; }
            if (s.EndsWith("s") && float.TryParse(s[..^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var sec)) { seconds = sec; return true; }
            return false;
        }

        static bool TryEasing(string s, out EasingMode mode) => Enum.TryParse(s.Replace("-", ""), true, out mode) && !int.TryParse(s, out _);

        static object ParseValue(string prop, string v)
        {
            var list = v.Split(',').Select(x => x.Trim()).ToArray();
            switch (prop)
            {
                case "opacity": case "flex-grow": case "flex-shrink":
                    return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : null;
                case "display": return v == "none" ? DisplayStyle.None : DisplayStyle.Flex;
                case "visibility": return v == "hidden" ? Visibility.Hidden : Visibility.Visible;
                case "position": return v == "absolute" ? Position.Absolute : Position.Relative;
                case "left": case "right": case "top": case "bottom": case "width": case "height":
                    // Only px, percent or unitless numbers parse, so the keyword auto fails and
                    // the declaration is dropped, whereas Unity accepts auto for these lengths.
                    return TryLength(v, out var l) ? l : null;
                case "background-color": case "color": return TryColor(v, out var c) ? c : null;
                case "transition-property": return list;
                case "transition-duration": case "transition-delay": return list.Select(x => TryTime(x, out var t) ? t : 0f).ToArray();
                case "transition-timing-function": return list.Select(x => TryEasing(x, out var e) ? e : EasingMode.Ease).ToArray();
                // Any other property keeps its raw text, so a var(--name) reference is stored as
                // that literal string and never resolved, unlike Unity, which substitutes custom
                // property values.
                default: return v;
            }
        }

        static bool TryLength(string v, out Length l)
        {
            l = default;
            if (v.EndsWith("%") && float.TryParse(v[..^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var p)) { l = Length.Percent(p); return true; }
            if (v.EndsWith("px")) v = v[..^2];
            if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var px)) { l = new Length(px); return true; }
            return false;
        }

        static bool TryColor(string v, out Color c)
        {
            c = default;
            // Only these six color names are known; any other CSS color name that Unity accepts
            // falls through, fails the rgba match and the declaration is dropped.
            var named = v switch { "black" => "#000000", "white" => "#FFFFFF", "red" => "#FF0000", "green" => "#00FF00", "blue" => "#0000FF", "transparent" => "#00000000", _ => v };
            if (named.StartsWith("#"))
            {
                var h = named.Substring(1);
                if (h.Length == 3) h = string.Concat(h.Select(ch => $"{ch}{ch}"));
                if (h.Length != 6 && h.Length != 8) return false;
                float B(int i) => Convert.ToInt32(h.Substring(i, 2), 16) / 255f;
                c = new Color(B(0), B(2), B(4), h.Length == 8 ? B(6) : 1); return true;
            }
            var m = Regex.Match(named, @"rgba?\(([^)]*)\)");
            if (!m.Success) return false;
            var n = m.Groups[1].Value.Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            c = new Color(n[0] / 255f, n[1] / 255f, n[2] / 255f, n.Length > 3 ? n[3] : 1); return true;
        }

        static bool MatchesCompound(Compound c, VisualElement e)
        {
            if (c.type != null && e.GetType().Name != c.type) return false;
            if (c.id != null && e.name != c.id) return false;
            foreach (var cls in c.classes) if (!e.ClassListContains(cls)) return false;
            foreach (var p in c.pseudo)
            {
                // Pseudo-classes other than these four, such as :hover, :active or :checked, never
                // match in this stub, so rules using them never apply; Unity tracks those states
                // and matches them.
                var ok = p switch
                {
                    "disabled" => !e.enabledInHierarchy,
                    "enabled" => e.enabledInHierarchy,
                    "focus" => e.focusController?.focusedElement == e,
                    "root" => e.hierarchy.parent == null,
                    _ => false,
                };
                if (!ok) return false;
            }
            return true;
        }

        static bool Matches(Selector s, int index, VisualElement e)
        {
            var c = s.parts[index];
            if (!MatchesCompound(c, e)) return false;
            if (index == 0) return true;
            if (c.childOf) return e.hierarchy.parent != null && Matches(s, index - 1, e.hierarchy.parent);
            for (var a = e.hierarchy.parent; a != null; a = a.hierarchy.parent) if (Matches(s, index - 1, a)) return true;
            return false;
        }

        // The declared values of every rule matching e, from the sheets of e and its ancestors;
        // higher specificity wins, then the later rule (closer sheets count as later).
        internal static Dictionary<string, object> Match(VisualElement e)
        {
            var result = new Dictionary<string, object>();
            var chain = new List<VisualElement>();
            for (var a = e; a != null; a = a.hierarchy.parent) chain.Add(a);
            chain.Reverse();
            var best = new Dictionary<string, int>();
            foreach (var sheet in chain.SelectMany(a => a.m_StyleSheets))
                foreach (var rule in sheet.m_Rules)
                {
                    var spec = -1;
                    foreach (var sel in rule.selectors) if (sel.specificity > spec && Matches(sel, sel.parts.Count - 1, e)) spec = sel.specificity;
                    if (spec < 0) continue;
                    foreach (var kv in rule.props)
                        if (!best.TryGetValue(kv.Key, out var b) || spec >= b) { best[kv.Key] = spec; result[kv.Key] = kv.Value; }
                }
            return result;
        }
    }
}
