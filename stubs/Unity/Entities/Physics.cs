// Stand-in for Unity.Physics: box colliders baked from BoxCollider and a PhysicsWorldSingleton whose CastRay finds the closest box hit.
using System;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Physics
{
    public struct CollisionFilter : IEquatable<CollisionFilter>
    {
        public uint BelongsTo;
        public uint CollidesWith;
        public int GroupIndex;
        public static readonly CollisionFilter Default = new CollisionFilter { BelongsTo = 0xffffffff, CollidesWith = 0xffffffff };
        public static bool IsCollisionEnabled(CollisionFilter a, CollisionFilter b)
        {
            if (a.GroupIndex > 0 && a.GroupIndex == b.GroupIndex) return true;
            if (a.GroupIndex < 0 && a.GroupIndex == b.GroupIndex) return false;
            return (a.BelongsTo & b.CollidesWith) != 0 && (b.BelongsTo & a.CollidesWith) != 0;
        }
        public bool Equals(CollisionFilter o) => BelongsTo == o.BelongsTo && CollidesWith == o.CollidesWith && GroupIndex == o.GroupIndex;
        public override bool Equals(object o) => o is CollisionFilter f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(BelongsTo, CollidesWith, GroupIndex);
    }

    public struct RaycastInput
    {
        public float3 Start;
        public float3 End;
        public CollisionFilter Filter;
    }

    public struct RaycastHit
    {
        public float Fraction;
        public float3 Position;
        public float3 SurfaceNormal;
        public Entity Entity;
        public int RigidBodyIndex;
    }

    /// <summary>
    /// Only an axis-aligned box in the entity's local space is stored. Unity's PhysicsCollider
    /// holds a reference to a collider blob that may be any shape.
    /// </summary>
    public struct PhysicsCollider : IComponentData
    {
        public float3 Center;
        public float3 Size;
        public CollisionFilter Filter;
    }

    public struct PhysicsWorldSingleton : IComponentData
    {
        internal EntityManager m_Manager;
        /// <summary>
        /// Each call reads the live PhysicsCollider components and transforms, and tests every box
        /// one by one. Unity's PhysicsWorldSingleton instead holds a physics world that
        /// BuildPhysicsWorld rebuilds every simulation step, and casts against that snapshot.
        /// </summary>
        public bool CastRay(RaycastInput input, out RaycastHit closestHit)
        {
            closestHit = default;
            if (m_Manager == null || m_Manager.m_Disposed) return false;
            bool found = false;
            float best = float.MaxValue;
            var disabled = TypeManager.GetTypeIndex<Disabled>();
            int index = 0;
            foreach (var e in m_Manager.GetEntitiesWith(TypeManager.GetTypeIndex<PhysicsCollider>()))
            {
                int body = index++;
                if (m_Manager.HasComponent(e, ComponentType.FromTypeIndex(disabled))) continue;
                var col = m_Manager.GetComponentData<PhysicsCollider>(e);
                if (!CollisionFilter.IsCollisionEnabled(input.Filter, col.Filter)) continue;
                var world = TransformHelpers.WorldMatrix(m_Manager, e);
                var inv = math.inverse(world);
                float3 s = math.transform(inv, input.Start), d = math.transform(inv, input.End) - s;
                float3 min = col.Center - col.Size * 0.5f, max = col.Center + col.Size * 0.5f;
                if (!Slab(s, d, min, max, out float t, out float3 n) || t >= best) continue;
                best = t; found = true;
                closestHit = new RaycastHit
                {
                    Fraction = t, Entity = e, RigidBodyIndex = body,
                    Position = input.Start + (input.End - input.Start) * t,
                    SurfaceNormal = math.normalize(math.rotate(world, n)),
                };
            }
            return found;
        }

        static bool Slab(float3 s, float3 d, float3 min, float3 max, out float t, out float3 normal)
        {
            float tmin = 0, tmax = 1; normal = new float3(0, 0, -1); t = 0;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (s[i] < min[i] || s[i] > max[i]) inside = false;
                if (math.abs(d[i]) < 1e-9f) { if (s[i] < min[i] || s[i] > max[i]) return false; continue; }
                float t1 = (min[i] - s[i]) / d[i], t2 = (max[i] - s[i]) / d[i];
                float3 n = default; n[i] = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); n[i] = 1; }
                if (t1 > tmin) { tmin = t1; normal = n; }
                tmax = math.min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (inside) { t = 0; normal = -math.normalize(d); return true; }
            t = tmin;
            return true;
        }
    }

    [UpdateInGroup(typeof(InitializationSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial struct BuildPhysicsWorld : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            var e = state.EntityManager.CreateEntity();
            state.EntityManager.AddComponentData(e, new PhysicsWorldSingleton { m_Manager = state.EntityManager });
            state.EntityManager.SetName(e, "PhysicsWorldSingleton");
        }
    }

    sealed class BoxColliderBaker : Baker<BoxCollider>
    {
        public override void Bake(BoxCollider authoring)
        {
            var entity = GetEntity(TransformUsageFlags.Renderable);
            AddComponent(entity, new PhysicsCollider { Center = authoring.center, Size = authoring.size, Filter = CollisionFilter.Default });
        }
    }
}
