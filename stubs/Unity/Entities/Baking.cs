// Stand-in for Unity.Entities baking: Baker<T>/IBaker, TransformUsageFlags and the baking pass that turns GameObjects into entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Entities
{
    [Flags]
    public enum TransformUsageFlags { None = 0, Renderable = 1, Dynamic = 2, WorldSpace = 4, NonUniformScale = 8, ManualOverride = 16 }

    public abstract partial class IBaker
    {
        internal BakingContext m_Ctx;
        internal GameObject m_GameObject;
        internal abstract void BakeInternal(Component authoring);

        public Entity GetEntity(TransformUsageFlags flags) => m_Ctx.Primary(m_GameObject, flags);
        public Entity GetEntity(GameObject go, TransformUsageFlags flags) => go == null ? Entity.Null : m_Ctx.Primary(go, flags);
        public Entity GetEntity(Component component, TransformUsageFlags flags) => component == null ? Entity.Null : m_Ctx.Primary(component.gameObject, flags);

        /// <summary>
        /// No ownership check is made, so a baker can add to any entity, including one fetched for
        /// another GameObject, whereas Unity's bakers may only add components to the entities of
        /// the GameObject they are baking.
        /// </summary>
        public void AddComponent<T>(Entity e) where T : struct => m_Ctx.Manager.AddComponent<T>(e);
        public void AddComponent<T>(Entity e, in T value) where T : struct => m_Ctx.Manager.AddComponentDataAny(e, value);
        public void SetComponentEnabled<T>(Entity e, bool enabled) => m_Ctx.Manager.SetComponentEnabled<T>(e, enabled);
    }

    public abstract partial class Baker<TAuthoringType> : IBaker where TAuthoringType : Component
    {
        public abstract void Bake(TAuthoringType authoring);
        internal override void BakeInternal(Component authoring) => Bake((TAuthoringType)authoring);
    }

    internal sealed class BakingContext
    {
        internal readonly EntityManager Manager;
        internal readonly string SceneName;
        readonly SceneData m_Scene;
        readonly Dictionary<GameObject, Entity> m_Primary = new Dictionary<GameObject, Entity>();
        readonly Dictionary<Entity, TransformUsageFlags> m_Usage = new Dictionary<Entity, TransformUsageFlags>();
        readonly Dictionary<GameObject, GameObject> m_PrefabRootOf = new Dictionary<GameObject, GameObject>();
        readonly List<GameObject> m_Order = new List<GameObject>();
        readonly List<(GameObject go, Entity e)> m_Additional = new List<(GameObject, Entity)>();
        internal readonly List<Entity> Created = new List<Entity>();
        internal int Errors;

        internal BakingContext(EntityManager manager, Scene scene) { Manager = manager; m_Scene = scene.m_Data; SceneName = scene.name; }

        static Dictionary<Type, List<Type>> s_Bakers;
        static int s_BakerAsmCount = -1;
        static Dictionary<Type, List<Type>> Bakers()
        {
            var n = AppDomain.CurrentDomain.GetAssemblies().Length;
            if (s_Bakers != null && n == s_BakerAsmCount) return s_Bakers;
            var d = new Dictionary<Type, List<Type>>();
            foreach (var a in DefaultWorldInitialization.RelevantAssemblies())
                foreach (var t in TypeManager.SafeTypes(a))
                {
                    if (t.IsAbstract || t.ContainsGenericParameters) continue;
                    for (var b = t.BaseType; b != null; b = b.BaseType)
                        if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Baker<>))
                        {
                            var key = b.GetGenericArguments()[0];
                            if (!d.TryGetValue(key, out var l)) d[key] = l = new List<Type>();
                            l.Add(t);
                            break;
                        }
                }
            foreach (var l in d.Values) l.Sort((x, y) => string.CompareOrdinal(x.FullName, y.FullName));
            s_BakerAsmCount = n;
            return s_Bakers = d;
        }

        static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform) foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        Entity Create(GameObject go, bool prefab)
        {
            var e = Manager.CreateEntity();
            Manager.SetName(e, go.name);
            if (prefab) Manager.AddComponent<Prefab>(e);
            if (!go.activeInHierarchy) Manager.AddComponent<Disabled>(e);
            m_Primary[go] = e;
            m_Usage[e] = TransformUsageFlags.None;
            m_Order.Add(go);
            Created.Add(e);
            return e;
        }

        internal Entity Primary(GameObject go, TransformUsageFlags flags)
        {
            if (!m_Primary.TryGetValue(go, out var e))
            {
                if (go.m_Scene == m_Scene) e = Create(go, false);
                else { BakePrefab(go.transform.root.gameObject); e = m_Primary[go]; }
            }
            m_Usage[e] |= flags;
            return e;
        }

        void BakePrefab(GameObject root)
        {
            if (m_Primary.ContainsKey(root)) return;
            var all = Hierarchy(root).ToList();
            foreach (var g in all) { m_PrefabRootOf[g] = root; Create(g, true); }
            var leg = Manager.AddBuffer<LinkedEntityGroup>(m_Primary[root]);
            foreach (var g in all) leg.Add(m_Primary[g]);
            foreach (var g in all) BakeObject(g);
        }

        void BakeObject(GameObject go)
        {
            var bakers = Bakers();
            foreach (var c in go.GetComponents<Component>())
            {
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    if (!bakers.TryGetValue(t, out var list)) continue;
                    if (t != c.GetType() && !list.Any(b => b.IsDefined(typeof(BakeDerivedTypesAttribute), false))) continue;
                    foreach (var bt in list)
                    {
                        if (t != c.GetType() && !bt.IsDefined(typeof(BakeDerivedTypesAttribute), false)) continue;
                        try
                        {
                            var baker = (IBaker)Activator.CreateInstance(bt, true);
                            baker.m_Ctx = this; baker.m_GameObject = go;
                            baker.BakeInternal(c);
                        }
                        catch (Exception ex) { Errors++; UnityEngine.Debug.LogException(ex); }
                    }
                }
            }
        }

        internal void BakeScene()
        {
            var objects = new Scene(m_Scene).GetRootGameObjects().SelectMany(Hierarchy).ToList();
            foreach (var go in objects) if (!m_Primary.ContainsKey(go)) Create(go, false);
            foreach (var go in objects) BakeObject(go);
            foreach (var kv in m_Primary) ApplyTransform(kv.Key, kv.Value);
            foreach (var (go, e) in m_Additional) ApplyTransform(go, e);
        }

        void ApplyTransform(GameObject go, Entity e)
        {
            var flags = m_Usage.TryGetValue(e, out var f) ? f : TransformUsageFlags.None;
            if (flags == TransformUsageFlags.None || (flags & TransformUsageFlags.ManualOverride) != 0) return;
            var t = go.transform;
            float3 lossy = t.lossyScale;
            var world = float4x4.TRS(t.position, t.rotation, lossy);
            Manager.AddComponentDataAny(e, new LocalToWorld { Value = world });
            if ((flags & (TransformUsageFlags.Dynamic | TransformUsageFlags.WorldSpace)) == 0) return;
            var parentGo = t.parent?.gameObject;
            bool parented = (flags & TransformUsageFlags.WorldSpace) == 0 && parentGo != null && m_Primary.TryGetValue(parentGo, out var pe)
                            && m_Usage.TryGetValue(pe, out var pf) && (pf & (TransformUsageFlags.Dynamic | TransformUsageFlags.WorldSpace)) != 0;
            float3 scale = parented ? (float3)t.localScale : lossy;
            bool uniform = math.abs(scale.x - scale.y) < 1e-5f && math.abs(scale.x - scale.z) < 1e-5f;
            var lt = parented ? LocalTransform.FromPositionRotationScale(t.localPosition, t.localRotation, uniform ? scale.x : 1)
                              : LocalTransform.FromPositionRotationScale(t.position, t.rotation, uniform ? scale.x : 1);
            Manager.AddComponentDataAny(e, lt);
            // The NonUniformScale flag is never read, so a PostTransformMatrix is added only when
            // the baked scale differs by axis, whereas in Unity that flag itself asks for a
            // PostTransformMatrix even when the scale is uniform.
            if (!uniform) Manager.AddComponentDataAny(e, new PostTransformMatrix { Value = float4x4.Scale(scale) });
            if (parented) Manager.AddComponentDataAny(e, new Parent { Value = m_Primary[parentGo] });
        }
    }
}
