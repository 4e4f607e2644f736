// Stand-in for Unity.Entities.EntityCommandBuffer and the entity command buffer systems: recorded structural changes played back later.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Entities
{
    public enum PlaybackPolicy { SinglePlayback, MultiPlayback }

    public unsafe partial struct EntityCommandBuffer : IDisposable
    {
        internal sealed class PlaybackState
        {
            public EntityManager M;
            public List<Entity> Created = new List<Entity>();
            public Entity Remap(Entity e) => e.Index < 0 ? (-e.Index - 1 < Created.Count ? Created[-e.Index - 1] : Entity.Null) : e;
        }
        internal sealed class Data
        {
            public readonly List<Action<PlaybackState>> Commands = new List<Action<PlaybackState>>();
            public readonly List<IntPtr> Headers = new List<IntPtr>();
            public int Deferred;
            public bool Played;
            public PlaybackPolicy Policy;
        }
        Data m_Data;

        /// <summary>
        /// The allocator is ignored here, since commands are kept in managed lists; Unity allocates
        /// the buffer's memory with it.
        /// </summary>
        public EntityCommandBuffer(Allocator allocator) : this(allocator, PlaybackPolicy.SinglePlayback) { }
        public EntityCommandBuffer(Allocator allocator, PlaybackPolicy policy) { m_Data = new Data { Policy = policy }; }
        Data D => m_Data ?? throw new InvalidOperationException("The EntityCommandBuffer has not been created.");
        void Add(Action<PlaybackState> a) { if (D.Played && D.Policy == PlaybackPolicy.SinglePlayback) throw new InvalidOperationException("The EntityCommandBuffer has already been played back."); D.Commands.Add(a); }
        Entity NewDeferred(Func<EntityManager, Entity> make)
        {
            var e = new Entity { Index = -(++D.Deferred), Version = -1 };
            int slot = D.Deferred - 1;
            Add(pb => { while (pb.Created.Count <= slot) pb.Created.Add(Entity.Null); pb.Created[slot] = make(pb.M); });
            return e;
        }
        static T Fix<T>(T value, PlaybackState pb) => TypeManager.GetTypeIndex<T>().Info.HasEntityFields ? (T)TypeManager.RemapEntities(value, pb.Remap) : value;
        public Entity Instantiate(Entity prefab) { var d = m_Data; return NewDeferred(m => m.Instantiate(PlaybackRemap(d, prefab))); }
        static Entity PlaybackRemap(Data d, Entity e) => s_Current != null ? s_Current.Remap(e) : e;
        [ThreadStatic] static PlaybackState s_Current;

        public void DestroyEntity(Entity e) => Add(pb => pb.M.DestroyEntity(pb.Remap(e)));
        public void AddComponent<T>(Entity e) where T : struct => Add(pb => pb.M.AddComponent<T>(pb.Remap(e)));
        public void AddComponent<T>(Entity e, T value) where T : struct => Add(pb => pb.M.AddComponentDataAny(pb.Remap(e), Fix(value, pb)));
        public void SetComponent<T>(Entity e, T value) where T : struct => Add(pb => pb.M.SetComponentDataAny(pb.Remap(e), Fix(value, pb)));
        public void RemoveComponent<T>(Entity e) => Add(pb => pb.M.RemoveComponent<T>(pb.Remap(e)));
        public void AppendToBuffer<T>(Entity e, T element) where T : struct, IBufferElementData
            => Add(pb => { var t = pb.Remap(e); (pb.M.HasComponent<T>(t) ? pb.M.GetBuffer<T>(t) : throw new InvalidOperationException($"{t} has no buffer {typeof(T).Name} to append to.")).Add(Fix(element, pb)); });

        public void Playback(EntityManager manager)
        {
            var d = D;
            if (d.Played && d.Policy == PlaybackPolicy.SinglePlayback) throw new InvalidOperationException("The EntityCommandBuffer has already been played back.");
            d.Played = true;
            var pb = new PlaybackState { M = manager };
            var prev = s_Current;
            s_Current = pb;
            try { foreach (var c in d.Commands.ToArray()) c(pb); }
            finally { s_Current = prev; }
        }

        public void Dispose()
        {
            if (m_Data == null) return;
            foreach (var h in m_Data.Headers) { BufferHeader.Free((BufferHeader*)h); NativeMemory.Free((void*)h); }
            m_Data.Headers.Clear();
            m_Data.Commands.Clear();
            m_Data = null;
        }
    }

    public interface IECBSingleton { }

    public abstract partial class EntityCommandBufferSystem : SystemBase
    {
        internal readonly List<EntityCommandBuffer> m_Pending = new List<EntityCommandBuffer>();
        public EntityCommandBuffer CreateCommandBuffer()
        {
            var b = new EntityCommandBuffer(Allocator.TempJob);
            m_Pending.Add(b);
            return b;
        }
        protected override void OnUpdate() => FlushPendingBuffers();
        internal void FlushPendingBuffers()
        {
            while (m_Pending.Count > 0)
            {
                var list = m_Pending.ToArray();
                m_Pending.Clear();
                foreach (var b in list)
                {
                    try { b.Playback(EntityManager); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                    finally { b.Dispose(); }
                }
            }
        }
        protected override void OnDestroy() { foreach (var b in m_Pending) b.Dispose(); m_Pending.Clear(); }
        internal void CreateSingletonEntity<T>(T value) where T : struct, IComponentData
        {
            var e = EntityManager.CreateEntity();
            EntityManager.AddComponentData(e, value);
            EntityManager.SetName(e, GetType().Name);
        }
    }

    [UpdateInGroup(typeof(InitializationSystemGroup), OrderFirst = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class BeginInitializationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        /// <summary>
        /// This singleton, like the other Begin/End ones apart from EndSimulation's, has no
        /// CreateCommandBuffer(WorldUnmanaged), which Unity's singletons all provide.
        /// </summary>
        public struct Singleton : IComponentData, IECBSingleton { internal EntityCommandBufferSystem m_System; }
        protected override void OnCreate() => CreateSingletonEntity(new Singleton { m_System = this });
    }
    [UpdateInGroup(typeof(InitializationSystemGroup), OrderLast = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class EndInitializationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        public struct Singleton : IComponentData, IECBSingleton { internal EntityCommandBufferSystem m_System; }
        protected override void OnCreate() => CreateSingletonEntity(new Singleton { m_System = this });
    }
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class BeginSimulationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        public struct Singleton : IComponentData, IECBSingleton { internal EntityCommandBufferSystem m_System; }
        protected override void OnCreate() => CreateSingletonEntity(new Singleton { m_System = this });
    }
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class EndSimulationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        /// <summary>
        /// The world argument is ignored, and the buffer joins this system's pending list, to be
        /// played back on its next update.
        /// </summary>
        public struct Singleton : IComponentData, IECBSingleton { internal EntityCommandBufferSystem m_System; public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world) => m_System.CreateCommandBuffer(); }
        protected override void OnCreate() => CreateSingletonEntity(new Singleton { m_System = this });
    }
    [UpdateInGroup(typeof(PresentationSystemGroup), OrderFirst = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class BeginPresentationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        public struct Singleton : IComponentData, IECBSingleton { internal EntityCommandBufferSystem m_System; }
        protected override void OnCreate() => CreateSingletonEntity(new Singleton { m_System = this });
    }
}
