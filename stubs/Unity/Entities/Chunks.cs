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
        public bool Invalid() => m_Manager == null;

        public NativeArray<Entity> GetNativeArray(EntityTypeHandle handle)
        {
            var a = new NativeArray<Entity>(Count, Allocator.Temp);
            for (int i = 0; i < Count; i++) a[i] = m_Entities[i];
            return a;
        }
        public BufferAccessor<T> GetBufferAccessor<T>(ref BufferTypeHandle<T> handle) where T : struct, IBufferElementData => new BufferAccessor<T>(this, handle.IsReadOnly);
        public bool Equals(ArchetypeChunk o) => m_Entities == o.m_Entities;
        public override bool Equals(object o) => o is ArchetypeChunk c && Equals(c);
        public override int GetHashCode() => m_Entities?.GetHashCode() ?? 0;
    }

    public unsafe struct BufferAccessor<T> where T : struct, IBufferElementData
    {
        readonly ArchetypeChunk m_Chunk;
        readonly bool m_ReadOnly;
        internal BufferAccessor(ArchetypeChunk chunk, bool readOnly) { m_Chunk = chunk; m_ReadOnly = readOnly; }
        public DynamicBuffer<T> this[int index] => m_Chunk.m_Manager.GetBuffer<T>(m_Chunk.m_Entities[index], m_ReadOnly);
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

    public interface IJobChunk
    {
        void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask);
    }

    public static class JobChunkExtensions
    {
        public static void Run<T>(this T job, EntityQuery query) where T : struct, IJobChunk
        {
            int i = 0;
            // Every chunk gets useEnabledMask false and an empty mask, so the job sees every
            // entity; Unity sets the mask when disabled enableable components filter the chunk.
            foreach (var c in query.ToChunks(true)) job.Execute(c, i++, false, default);
        }
        /// <summary>
        /// Ignores dependsOn, runs the job to completion on the calling thread and returns a
        /// default handle; Unity schedules the job on worker threads after dependsOn and returns a
        /// handle for it.
        /// </summary>
        public static JobHandle Schedule<T>(this T job, EntityQuery query, JobHandle dependsOn) where T : struct, IJobChunk { Run(job, query); return default; }
        public static JobHandle ScheduleParallel<T>(this T job, EntityQuery query, JobHandle dependsOn) where T : struct, IJobChunk { Run(job, query); return default; }
    }
}
