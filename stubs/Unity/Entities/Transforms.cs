// Stand-in for Unity.Transforms: LocalTransform, LocalToWorld, Parent and the system that turns local transforms into world matrices.
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public float Scale;
        public quaternion Rotation;

        public static readonly LocalTransform Identity = new LocalTransform { Scale = 1, Rotation = quaternion.identity };
        public static LocalTransform FromPosition(float3 position) => new LocalTransform { Position = position, Scale = 1, Rotation = quaternion.identity };
        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale) => new LocalTransform { Position = position, Scale = scale, Rotation = rotation };
        public float3 Right() => math.rotate(Rotation, math.right());
        public float3 Forward() => math.rotate(Rotation, math.forward());
        public float4x4 ToMatrix() => float4x4.TRS(Position, Rotation, new float3(Scale));
        public override string ToString() => $"LocalTransform(Position: {Position}, Rotation: {Rotation}, Scale: {Scale})";
    }

    public struct LocalToWorld : IComponentData
    {
        public float4x4 Value;
        public float3 Position => Value.c3.xyz;
        public quaternion Rotation => new quaternion(new float3x3(math.normalize(Value.c0.xyz), math.normalize(Value.c1.xyz), math.normalize(Value.c2.xyz)));
    }

    public struct Parent : IComponentData { public Entity Value; }
    public struct PostTransformMatrix : IComponentData { public float4x4 Value; }

    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    [UpdateBefore(typeof(EndSimulationEntityCommandBufferSystem))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class TransformSystemGroup : ComponentSystemGroup { }

    [UpdateInGroup(typeof(TransformSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial struct LocalToWorldSystem : ISystem
    {
        /// <summary>
        /// Runs every update on the calling thread, with recursive lookups through the
        /// EntityManager; Unity schedules Burst-compiled jobs for this work.
        /// </summary>
        public void OnUpdate(ref SystemState state) => TransformHelpers.UpdateAll(state.EntityManager);
    }

    internal static class TransformHelpers
    {
        internal static void UpdateAll(EntityManager em)
        {
            var done = new HashSet<Entity>();
            foreach (var e in em.GetEntitiesWith(TypeManager.GetTypeIndex<LocalTransform>())) Compute(em, e, done, 0);
        }

        static float4x4 Compute(EntityManager em, Entity e, HashSet<Entity> done, int depth)
        {
            if (done.Contains(e) || !em.HasComponent<LocalTransform>(e))
                return em.HasComponent<LocalToWorld>(e) ? em.GetComponentData<LocalToWorld>(e).Value : float4x4.identity;
            var local = em.GetComponentData<LocalTransform>(e).ToMatrix();
            if (em.HasComponent<PostTransformMatrix>(e)) local = math.mul(local, em.GetComponentData<PostTransformMatrix>(e).Value);
            // This stub follows a parent chain only 64 levels deep and leaves deeper ancestors out
            // of the world matrix; Unity composes the whole hierarchy.
            if (em.HasComponent<Parent>(e) && depth < 64)
            {
                var p = em.GetComponentData<Parent>(e).Value;
                if (em.Exists(p)) local = math.mul(Compute(em, p, done, depth + 1), local);
            }
            done.Add(e);
            if (em.HasComponent<LocalToWorld>(e)) em.SetComponentData(e, new LocalToWorld { Value = local });
            return local;
        }

        internal static float4x4 WorldMatrix(EntityManager em, Entity e)
        {
            if (em.HasComponent<LocalTransform>(e) && !em.HasComponent<Parent>(e))
            {
                var m = em.GetComponentData<LocalTransform>(e).ToMatrix();
                return em.HasComponent<PostTransformMatrix>(e) ? math.mul(m, em.GetComponentData<PostTransformMatrix>(e).Value) : m;
            }
            return em.HasComponent<LocalToWorld>(e) ? em.GetComponentData<LocalToWorld>(e).Value : float4x4.identity;
        }
    }
}
