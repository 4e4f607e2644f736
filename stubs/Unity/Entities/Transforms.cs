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
        public static LocalTransform FromPosition(float x, float y, float z) => FromPosition(new float3(x, y, z));
        public static LocalTransform FromRotation(quaternion rotation) => new LocalTransform { Scale = 1, Rotation = rotation };
        public static LocalTransform FromScale(float scale) => new LocalTransform { Scale = scale, Rotation = quaternion.identity };
        public static LocalTransform FromPositionRotation(float3 position, quaternion rotation) => new LocalTransform { Position = position, Scale = 1, Rotation = rotation };
        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale) => new LocalTransform { Position = position, Scale = scale, Rotation = rotation };
        public static LocalTransform FromMatrix(float4x4 m)
        {
            var c0 = m.c0.xyz;
            float scale = math.length(c0);
            return new LocalTransform { Position = m.c3.xyz, Scale = scale, Rotation = new quaternion(m) };
        }
        public float3 Right() => math.rotate(Rotation, math.right());
        public float3 Up() => math.rotate(Rotation, math.up());
        public float3 Forward() => math.rotate(Rotation, math.forward());
        public float4x4 ToMatrix() => float4x4.TRS(Position, Rotation, new float3(Scale));
        public float4x4 ToInverseMatrix() => math.inverse(ToMatrix());
        public float3 TransformPoint(float3 p) => Position + math.rotate(Rotation, p * Scale);
        public float3 InverseTransformPoint(float3 p) => math.rotate(math.inverse(Rotation), p - Position) / Scale;
        public float3 TransformDirection(float3 d) => math.rotate(Rotation, d);
        public float3 InverseTransformDirection(float3 d) => math.rotate(math.inverse(Rotation), d);
        public quaternion TransformRotation(quaternion r) => math.mul(Rotation, r);
        public LocalTransform WithPosition(float3 p) { var t = this; t.Position = p; return t; }
        public LocalTransform WithPosition(float x, float y, float z) => WithPosition(new float3(x, y, z));
        public LocalTransform WithRotation(quaternion r) { var t = this; t.Rotation = r; return t; }
        public LocalTransform WithScale(float s) { var t = this; t.Scale = s; return t; }
        public LocalTransform Translate(float3 d) => WithPosition(Position + d);
        public LocalTransform Rotate(quaternion r) => WithRotation(math.mul(r, Rotation));
        public LocalTransform RotateX(float a) => Rotate(quaternion.RotateX(a));
        public LocalTransform RotateY(float a) => Rotate(quaternion.RotateY(a));
        public LocalTransform RotateZ(float a) => Rotate(quaternion.RotateZ(a));
        public LocalTransform ApplyScale(float s) => WithScale(Scale * s);
        public override string ToString() => $"LocalTransform(Position: {Position}, Rotation: {Rotation}, Scale: {Scale})";
    }

    public struct LocalToWorld : IComponentData
    {
        public float4x4 Value;
        public float3 Position => Value.c3.xyz;
        public quaternion Rotation => new quaternion(new float3x3(math.normalize(Value.c0.xyz), math.normalize(Value.c1.xyz), math.normalize(Value.c2.xyz)));
        public float3 Right => math.normalize(Value.c0.xyz);
        public float3 Up => math.normalize(Value.c1.xyz);
        public float3 Forward => math.normalize(Value.c2.xyz);
    }

    public struct Parent : IComponentData { public Entity Value; }
    public struct PostTransformMatrix : IComponentData { public float4x4 Value; }
    public struct Static : IComponentData { }

    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    [UpdateBefore(typeof(EndSimulationEntityCommandBufferSystem))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class TransformSystemGroup : ComponentSystemGroup { }

    [UpdateInGroup(typeof(TransformSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial struct LocalToWorldSystem : ISystem
    {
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
