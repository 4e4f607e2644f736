// Stand-in for the Entities hierarchy/inspector windows: prints a world's entities with their components and field values.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Unity.Entities
{
    internal static unsafe class EntitiesDebug
    {
        internal static void Print(World world, TextWriter w)
        {
            if (world == null || !world.IsCreated) { w.WriteLine("(no such world)"); return; }
            var em = world.EntityManager;
            int count = em.m_Entities.Count(r => r.Alive);
            w.WriteLine($"World '{world.Name}' ({world.Flags}): {count} entities");
            foreach (var r in em.m_Entities)
            {
                if (!r.Alive) continue;
                w.WriteLine($"  {r.Entity}{(string.IsNullOrEmpty(r.Name) ? "" : " '" + r.Name + "'")}");
                for (int t = 0; t < r.Comps.Length; t++)
                {
                    var s = r.Comps[t];
                    if (s == null) continue;
                    var info = TypeManager.s_Infos[t];
                    var sb = new StringBuilder("    ").Append(info.Type.Name);
                    if (info.IsEnableable) sb.Append(s.Enabled ? " [enabled]" : " [disabled]");
                    if (info.IsBuffer)
                    {
                        var h = (BufferHeader*)s.Ptr;
                        sb.Append($" [{h->Length}]");
                        for (int i = 0; i < h->Length && i < 16; i++) sb.Append(i == 0 ? " " : ", ").Append(Format(info.Box((IntPtr)(h->Ptr + i * info.ElementSize)), 0));
                        if (h->Length > 16) sb.Append(", ...");
                    }
                    else if (!info.IsZeroSized)
                    {
                        var v = EntityManager.ReadBoxed(t, s);
                        sb.Append(' ').Append(Format(v, 0));
                    }
                    w.WriteLine(sb.ToString());
                }
            }
        }

        static string Format(object v, int depth)
        {
            if (v == null) return "null";
            var t = v.GetType();
            if (v is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
            if (v is double d) return d.ToString("0.###", CultureInfo.InvariantCulture);
            if (t.IsPrimitive || t.IsEnum || v is string || v is Entity) return Convert.ToString(v, CultureInfo.InvariantCulture);
            if (v is IEnumerable && !t.IsValueType) return t.Name;
            var toString = t.GetMethod("ToString", Type.EmptyTypes);
            if (toString != null && toString.DeclaringType != typeof(object) && toString.DeclaringType != typeof(ValueType) && t.Namespace != null && !t.Namespace.StartsWith("Unity.Entities"))
            {
                if (t.Namespace.StartsWith("Unity.Mathematics") || t.Namespace.StartsWith("Unity.Collections") || depth > 0 || t.GetFields(BindingFlags.Instance | BindingFlags.Public).Length == 0)
                    return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (depth > 3 || !t.IsValueType) return Convert.ToString(v, CultureInfo.InvariantCulture);
            var fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fields.Length == 0) return "{}";
            return "{ " + string.Join(", ", fields.Select(fi => $"{Clean(fi.Name)}: {Format(fi.GetValue(v), depth + 1)}")) + " }";
        }

        static string Clean(string name) => name.StartsWith("<") && name.Contains(">k__BackingField") ? name.Substring(1, name.IndexOf('>') - 1) : name;
    }
}
