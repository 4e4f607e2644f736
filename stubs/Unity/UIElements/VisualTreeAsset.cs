// Stand-in for UnityEngine.UIElements.VisualTreeAsset: UXML read from a file and cloned into elements.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public partial class VisualTreeAsset
    {
        readonly XElement m_Root;
        readonly string m_Directory;
        public string name { get; set; }
        public string path { get; }

        /// <summary>
        /// Unity has no public constructor or LoadFromFile for this asset and loads it through its
        /// asset pipeline. This stub reads the UXML file straight from disk and parses it with
        /// XDocument when constructed.
        /// </summary>
        public VisualTreeAsset(string path)
        {
            this.path = ResolvePath(path);
            m_Directory = Path.GetDirectoryName(this.path);
            name = Path.GetFileNameWithoutExtension(this.path);
            m_Root = XDocument.Load(this.path).Root;
        }

        public static VisualTreeAsset LoadFromFile(string path) => new VisualTreeAsset(path);

        internal static string ResolvePath(string path, string baseDir = null)
        {
            var q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            if (path.StartsWith("project://database/")) path = path.Substring("project://database/".Length);
            if (Path.IsPathRooted(path)) return path;
            foreach (var dir in new[] { baseDir, Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                if (dir == null) continue;
                var p = Path.GetFullPath(Path.Combine(dir, path));
                if (File.Exists(p)) return p;
            }
            throw new FileNotFoundException("UI resource not found: " + path, path);
        }

        public TemplateContainer Instantiate()
        {
            var tc = new TemplateContainer(name);
            CloneTree(tc);
            return tc;
        }

        public void CloneTree(VisualElement target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            var templates = new Dictionary<string, VisualTreeAsset>();
            foreach (var x in m_Root.Elements()) Build(x, target, templates);
        }

        void Build(XElement x, VisualElement parent, Dictionary<string, VisualTreeAsset> templates)
        {
            var local = x.Name.LocalName;
            if (local == "Style")
            {
                var src = (string)x.Attribute("src") ?? (string)x.Attribute("path");
                if (src != null) parent.styleSheets.Add(StyleSheet.LoadFromFile(ResolvePath(src, m_Directory)));
                return;
            }
            if (local == "Template")
            {
                var src = (string)x.Attribute("src") ?? (string)x.Attribute("path");
                templates[(string)x.Attribute("name") ?? Path.GetFileNameWithoutExtension(src)] = new VisualTreeAsset(ResolvePath(src, m_Directory));
                return;
            }
            if (local is "AttributeOverrides" or "UxmlObjectReference") return;
            VisualElement e;
            if (local == "Instance")
            {
                var key = (string)x.Attribute("template");
                if (key == null || !templates.TryGetValue(key, out var t)) throw new InvalidOperationException($"UXML {name}: unknown template '{key}'");
                e = t.Instantiate();
            }
            else
            {
                var type = ResolveType(x.Name.NamespaceName, local) ?? throw new InvalidOperationException($"UXML {name}: unknown element type '{x.Name}'");
                e = (VisualElement)Activator.CreateInstance(type);
            }
            foreach (var a in x.Attributes())
            {
                if (a.IsNamespaceDeclaration || a.Name.NamespaceName.Length > 0) continue;
                ApplyAttribute(e, a.Name.LocalName, a.Value);
            }
            parent.Add(e);
            foreach (var c in x.Elements()) Build(c, e, templates);
        }

        static void ApplyAttribute(VisualElement e, string attr, string value)
        {
            switch (attr)
            {
                case "name": e.name = value; return;
                case "class": foreach (var c in value.Split(' ', StringSplitOptions.RemoveEmptyEntries)) e.AddToClassList(c); return;
                case "style":
                    var props = new Dictionary<string, object>();
                    StyleSheet.ParseDeclarations(value, props);
                    var inline = (InlineStyle)e.style;
                    foreach (var kv in props) inline.values[kv.Key] = kv.Value;
                    return;
                case "template": return;
            }
            var key = Normalize(attr);
            var t = e.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            MemberInfo member = null;
            foreach (var m in t.GetMembers(flags).Where(m => m is PropertyInfo { CanWrite: true } || m is FieldInfo { IsInitOnly: false }))
            {
                var ua = m.GetCustomAttribute<UxmlAttributeAttribute>(true);
                var isPublic = m is PropertyInfo p ? p.SetMethod?.IsPublic == true : ((FieldInfo)m).IsPublic;
                if (ua != null && (Normalize(ua.name ?? m.Name) == key || (ua.obsoleteNames?.Any(n => Normalize(n) == key) ?? false))) { member = m; break; }
                if (member == null && isPublic && Normalize(m.Name) == key && !(m is FieldInfo)) member = m;
            }
            if (member == null) { Debug.LogWarning($"UXML: {t.Name} has no attribute '{attr}'"); return; }
            var mt = member is PropertyInfo pi ? pi.PropertyType : ((FieldInfo)member).FieldType;
            var v = Convert(value, mt);
            if (member is PropertyInfo prop) prop.SetValue(e, v); else ((FieldInfo)member).SetValue(e, v);
        }

        static string Normalize(string s) => s.Replace("-", "").Replace("_", "").ToLowerInvariant();

        static object Convert(string s, Type t)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u == typeof(string)) return s;
            if (u.IsEnum) return Enum.Parse(u, s.Replace("-", ""), true);
            if (u == typeof(bool)) return bool.Parse(s);
            if (u.IsPrimitive || u == typeof(decimal)) return System.Convert.ChangeType(s, u, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(u).ConvertFromInvariantString(s);
        }

        static readonly ConcurrentDictionary<string, Type> s_Types = new ConcurrentDictionary<string, Type>();

        // Tags map to VisualElement types by full name (namespace + local name) or by short name.
        internal static Type ResolveType(string ns, string local)
        {
            var full = string.IsNullOrEmpty(ns) || ns.Contains("/") ? local : ns + "." + local;
            if (s_Types.TryGetValue(full, out var cached)) return cached;
            var candidates = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); } })
                .Where(x => typeof(VisualElement).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition).ToList();
            var shortName = local.Contains('.') ? local.Substring(local.LastIndexOf('.') + 1) : local;
            var found = candidates.FirstOrDefault(x => x.FullName == full)
                ?? candidates.FirstOrDefault(x => x.FullName == local)
                ?? candidates.FirstOrDefault(x => x.GetCustomAttribute<UxmlElementAttribute>()?.name == shortName)
                ?? candidates.OrderBy(x => x.Namespace == "UnityEngine.UIElements" ? 0 : 1).FirstOrDefault(x => x.Name == shortName);
            if (found != null) s_Types[full] = found;
            return found;
        }
    }
}
