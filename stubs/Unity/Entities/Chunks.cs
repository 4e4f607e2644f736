// Stand-in for Unity.Entities chunk access: ArchetypeChunk, type handles, lookups, IJobChunk (run at once on the calling thread).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Burst.Intrinsics;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Entities
{
    public unsafe partial struct ArchetypeChunk : IEquatable<ArchetypeChunk>
    {
        internal readonly EntityManager m_Manager;
        internal readonly Archetype m_Arch;
        internal readonly List<Entity> m_Entities;
        internal ArchetypeChunk(EntityManager m, Archetype a, List<Entity> entities) { m_Manager = m; m_Arch = a; m_Entities = entities; }

        public int Count => m_Entities?.Count ?? 0;
        public int ChunkEntityCount => Count;
        public int Capacity => Count;
        public bool Invalid() => m_Manager == null;
        public EntityArchetype Archetype => new EntityArchetype { m_Arch = m_Arch };
        internal Entity EntityAt(int i) => m_Entities[i];
        internal IReadOnlyList<Entity> Entities => m_Entities;
        internal EntityManager Manager => m_Manager;
        Slot SlotAt(int i, TypeIndex t) => m_Manager.Rec(m_Entities[i])?.Get(t.Value);

        public NativeArray<Entity> GetNativeArray(EntityTypeHandle handle)
        {
            var a = new NativeArray<Entity>(Count, Allocator.Temp);
            for (int i = 0; i < Count; i++) a[i] = m_Entities[i];
            return a;
        }
        public NativeArray<T> GetNativeArray<T>(ref ComponentTypeHandle<T> handle) where T : struct, IComponentData
        {
            var a = new NativeArray<T>(Count, Allocator.Temp);
            for (int i = 0; i < Count; i++) a[i] = m_Manager.GetComponentDataAny<T>(m_Entities[i]);
            return a;
        }
        public BufferAccessor<T> GetBufferAccessor<T>(ref BufferTypeHandle<T> handle) where T : struct, IBufferElementData => new BufferAccessor<T>(this, handle.IsReadOnly);
        public BufferAccessor<T> GetBufferAccessor<T>(BufferTypeHandle<T> handle) where T : struct, IBufferElementData => new BufferAccessor<T>(this, handle.IsReadOnly);
        public bool Has<T>() => Array.IndexOf(m_Arch.Types, TypeManager.GetTypeIndex<T>().Value) >= 0;
        public bool Has<T>(ref ComponentTypeHandle<T> handle) where T : struct, IComponentData => Has<T>();
        public bool Has<T>(ComponentTypeHandle<T> handle) where T : struct, IComponentData => Has<T>();
        public bool Has<T>(ref BufferTypeHandle<T> handle) where T : struct, IBufferElementData => Has<T>();
        public bool Has<T>(BufferTypeHandle<T> handle) where T : struct, IBufferElementData => Has<T>();
        public bool IsComponentEnabled<T>(ref ComponentTypeHandle<T> handle, int index) where T : struct, IComponentData => SlotAt(index, TypeManager.GetTypeIndex<T>())?.Enabled ?? false;
        public void SetComponentEnabled<T>(ref ComponentTypeHandle<T> handle, int index, bool value) where T : struct, IComponentData { var s = SlotAt(index, TypeManager.GetTypeIndex<T>()); if (s != null) s.Enabled = value; }
        public bool IsComponentEnabled<T>(ref BufferTypeHandle<T> handle, int index) where T : struct, IBufferElementData => SlotAt(index, TypeManager.GetTypeIndex<T>())?.Enabled ?? false;
        public bool DidChange<T>(ref ComponentTypeHandle<T> handle, uint version) where T : struct, IComponentData
        {
            for (int i = 0; i < Count; i++) { var s = SlotAt(i, TypeManager.GetTypeIndex<T>()); if (s != null && s.Version > version) return true; }
            return false;
        }
        public ref T GetComponentRef<T>(int index) where T : struct => ref m_Manager.RefOf<T>(SlotAt(index, TypeManager.GetTypeIndex<T>()));
        public bool Equals(ArchetypeChunk o) => m_Entities == o.m_Entities;
        public override bool Equals(object o) => o is ArchetypeChunk c && Equals(c);
        public override int GetHashCode() => m_Entities?.GetHashCode() ?? 0;
    }

    public unsafe struct BufferAccessor<T> where T : struct, IBufferElementData
    {
        readonly ArchetypeChunk m_Chunk;
        readonly bool m_ReadOnly;
        internal BufferAccessor(ArchetypeChunk chunk, bool readOnly) { m_Chunk = chunk; m_ReadOnly = readOnly; }
        public int Length => m_Chunk.Count;
        public DynamicBuffer<T> this[int index] => m_Chunk.m_Manager.GetBuffer<T>(m_Chunk.m_Entities[index], m_ReadOnly);
    }

    public struct ComponentTypeHandle<T> where T : struct, IComponentData
    {
        public readonly bool IsReadOnly;
        internal ComponentTypeHandle(bool ro) { IsReadOnly = ro; }
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }
    public struct BufferTypeHandle<T> where T : struct, IBufferElementData
    {
        public readonly bool IsReadOnly;
        internal BufferTypeHandle(bool ro) { IsReadOnly = ro; }
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }
    public struct EntityTypeHandle
    {
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }

    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        readonly EntityManager m_Manager;
        readonly bool m_ReadOnly;
        internal ComponentLookup(EntityManager m, bool ro) { m_Manager = m; m_ReadOnly = ro; }
        static TypeIndex TI => TypeManager.GetTypeIndex<T>();
        public T this[Entity e]
        {
            get => m_Manager.GetComponentDataAny<T>(e);
            set => m_Manager.SetComponentDataAny(e, value);
        }
        public bool HasComponent(Entity e) => m_Manager.Rec(e)?.Get(TI.Value) != null;
        public bool HasComponent(Entity e, out bool entityExists) { var r = m_Manager.Rec(e); entityExists = r != null; return r?.Get(TI.Value) != null; }
        public bool TryGetComponent(Entity e, out T value)
        {
            var s = m_Manager.Rec(e)?.Get(TI.Value);
            value = s == null || TI.IsZeroSized ? default : m_Manager.RefOf<T>(s);
            return s != null;
        }
        public bool EntityExists(Entity e) => m_Manager.Rec(e) != null;
        public bool IsComponentEnabled(Entity e) => m_Manager.Rec(e)?.Get(TI.Value)?.Enabled ?? false;
        public void SetComponentEnabled(Entity e, bool value) { var s = m_Manager.Rec(e)?.Get(TI.Value) ?? throw new ArgumentException($"{e} lacks {typeof(T).Name}"); s.Enabled = value; }
        public RefRW<T> GetRefRW(Entity e) { var s = m_Manager.SlotOrThrow<T>(e); s.Version = m_Manager.WriteVersion; return new RefRW<T>(s); }
        public RefRO<T> GetRefRO(Entity e) => new RefRO<T>(m_Manager.SlotOrThrow<T>(e));
        public RefRW<T> GetRefRWOptional(Entity e) { var s = m_Manager.Rec(e)?.Get(TI.Value); return s == null ? default : new RefRW<T>(s); }
        public RefRO<T> GetRefROOptional(Entity e) { var s = m_Manager.Rec(e)?.Get(TI.Value); return s == null ? default : new RefRO<T>(s); }
        public EnabledRefRW<U> GetEnabledRefRW<U>(Entity e) where U : struct, IEnableableComponent => new EnabledRefRW<U>(m_Manager.SlotOrThrow<U>(e));
        public EnabledRefRO<U> GetEnabledRefRO<U>(Entity e) where U : struct, IEnableableComponent => new EnabledRefRO<U>(m_Manager.SlotOrThrow<U>(e));
        public bool DidChange(Entity e, uint version) => (m_Manager.Rec(e)?.Get(TI.Value)?.Version ?? 0) > version;
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }

    public struct BufferLookup<T> where T : struct, IBufferElementData
    {
        readonly EntityManager m_Manager;
        readonly bool m_ReadOnly;
        internal BufferLookup(EntityManager m, bool ro) { m_Manager = m; m_ReadOnly = ro; }
        public DynamicBuffer<T> this[Entity e] => m_Manager.GetBuffer<T>(e, m_ReadOnly);
        public bool HasBuffer(Entity e) => m_Manager.HasComponent<T>(e);
        public bool HasComponent(Entity e) => m_Manager.HasComponent<T>(e);
        public bool TryGetBuffer(Entity e, out DynamicBuffer<T> buffer)
        {
            bool has = m_Manager.HasComponent<T>(e);
            buffer = has ? m_Manager.GetBuffer<T>(e, m_ReadOnly) : default;
            return has;
        }
        public bool EntityExists(Entity e) => m_Manager.Exists(e);
        public bool IsBufferEnabled(Entity e) => m_Manager.IsComponentEnabled<T>(e);
        public void SetBufferEnabled(Entity e, bool value) => m_Manager.SetComponentEnabled<T>(e, value);
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }

    public struct EntityStorageInfoLookup
    {
        readonly EntityManager m_Manager;
        internal EntityStorageInfoLookup(EntityManager m) { m_Manager = m; }
        public bool Exists(Entity e) => m_Manager.Exists(e);
        public bool EntityExists(Entity e) => m_Manager.Exists(e);
        public void Update(ref SystemState state) { }
        public void Update(SystemBase system) { }
    }

    public interface IJobChunk
    {
        void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask);
    }

    public static class JobChunkExtensions
    {
        public static void Run<T>(this T job, EntityQuery query) where T : struct, IJobChunk
        {
            int i = 0;
            foreach (var c in query.ToChunks(true)) job.Execute(c, i++, false, default);
        }
        public static JobHandle Schedule<T>(this T job, EntityQuery query, JobHandle dependsOn) where T : struct, IJobChunk { Run(job, query); return default; }
        public static JobHandle Schedule<T>(this T job, EntityQuery query) where T : struct, IJobChunk { Run(job, query); return default; }
        public static JobHandle ScheduleParallel<T>(this T job, EntityQuery query, JobHandle dependsOn) where T : struct, IJobChunk { Run(job, query); return default; }
        public static JobHandle ScheduleParallel<T>(this T job, EntityQuery query) where T : struct, IJobChunk { Run(job, query); return default; }
        public static void RunByRef<T>(ref this T job, EntityQuery query) where T : struct, IJobChunk
        {
            int i = 0;
            foreach (var c in query.ToChunks(true)) job.Execute(c, i++, false, default);
        }
    }
}
