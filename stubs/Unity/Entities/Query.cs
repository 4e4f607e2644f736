// Stand-in for Unity.Entities queries: EntityQuery, EntityQueryBuilder, RefRO/RefRW, enabled refs, DynamicBuffer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Entities
{
    [Flags]
    public enum EntityQueryOptions
    {
        Default = 0, IncludePrefab = 1, IncludeDisabledEntities = 2, FilterWriteGroup = 4, IgnoreComponentEnabledState = 8, IncludeSystems = 16, IncludeMetaChunks = 32,
    }

    public sealed class EntityQueryDesc
    {
        public ComponentType[] All = Array.Empty<ComponentType>();
        public ComponentType[] Any = Array.Empty<ComponentType>();
        public ComponentType[] None = Array.Empty<ComponentType>();
        public ComponentType[] Disabled = Array.Empty<ComponentType>();
        public ComponentType[] Absent = Array.Empty<ComponentType>();
        public ComponentType[] Present = Array.Empty<ComponentType>();
        public EntityQueryOptions Options;
        internal int[] ChangeFilter = Array.Empty<int>();

        internal static EntityQueryDesc FromTypes(ComponentType[] types)
        {
            var all = new List<ComponentType>(); var none = new List<ComponentType>();
            foreach (var t in types ?? Array.Empty<ComponentType>()) (t.AccessModeType == ComponentType.AccessMode.Exclude ? none : all).Add(t);
            return new EntityQueryDesc { All = all.ToArray(), None = none.ToArray() }.Normalize();
        }
        internal EntityQueryDesc Normalize()
        {
            All ??= Array.Empty<ComponentType>(); Any ??= Array.Empty<ComponentType>(); None ??= Array.Empty<ComponentType>();
            Disabled ??= Array.Empty<ComponentType>(); Absent ??= Array.Empty<ComponentType>(); Present ??= Array.Empty<ComponentType>();
            if (Present.Length > 0) All = Array.FindAll(All, a => Array.FindIndex(Present, p => p.TypeIndex == a.TypeIndex) < 0);
            return this;
        }
    }

    public sealed partial class EntityQuery : IDisposable
    {
        internal readonly EntityManager m_Manager;
        internal readonly EntityQueryDesc m_Desc;
        internal readonly SystemState m_Owner;
        internal uint? m_ChangeVersionOverride;
        internal int[] m_ExtraChangeFilter = Array.Empty<int>();

        internal EntityQuery(EntityManager manager, EntityQueryDesc desc, SystemState owner) { m_Manager = manager; m_Desc = desc; m_Owner = owner; }
        public bool IsEmptyIgnoreFilter => Gather(false, true).Count == 0;
        public int CalculateEntityCount() => Gather(true).Count;
        public void Dispose() { }

        public NativeArray<Entity> ToEntityArray(Allocator allocator)
        {
            var l = Gather(true);
            var a = new NativeArray<Entity>(l.Count, allocator);
            for (int i = 0; i < l.Count; i++) a[i] = l[i];
            return a;
        }

        Entity SingleEntity(Type t)
        {
            var l = Gather(true);
            if (l.Count != 1) throw new InvalidOperationException($"GetSingleton<{t?.Name}>() requires exactly one matching entity, but there are {l.Count}.");
            return l[0];
        }
        public T GetSingleton<T>() where T : struct => m_Manager.GetComponentDataAny<T>(SingleEntity(typeof(T)));
        public RefRW<T> GetSingletonRW<T>() where T : struct, IComponentData { var s = m_Manager.SlotOrThrow<T>(SingleEntity(typeof(T))); s.Version = m_Manager.WriteVersion; return new RefRW<T>(s); }
        public Entity GetSingletonEntity() => SingleEntity(null);
        public bool HasSingleton<T>() => Gather(true).Count == 1;

        internal uint FilterVersion => m_ChangeVersionOverride ?? m_Owner?.LastSystemVersion ?? 0;

        internal bool Match(EntityRecord r, bool filter)
        {
            var d = m_Desc;
            bool ignoreEnabled = (d.Options & EntityQueryOptions.IgnoreComponentEnabledState) != 0;
            foreach (var c in d.All) { var s = r.Get(c.TypeIndex.Value); if (s == null || (!ignoreEnabled && !s.Enabled)) return false; }
            foreach (var c in d.Present) if (r.Get(c.TypeIndex.Value) == null) return false;
            foreach (var c in d.Disabled) { var s = r.Get(c.TypeIndex.Value); if (s == null || s.Enabled) return false; }
            foreach (var c in d.Absent) if (r.Get(c.TypeIndex.Value) != null) return false;
            foreach (var c in d.None) { var s = r.Get(c.TypeIndex.Value); if (s != null && (ignoreEnabled || s.Enabled)) return false; }
            if (d.Any.Length > 0)
            {
                bool any = false;
                foreach (var c in d.Any) { var s = r.Get(c.TypeIndex.Value); if (s != null && (ignoreEnabled || s.Enabled)) { any = true; break; } }
                if (!any) return false;
            }
            // Only IncludePrefab, IncludeDisabledEntities and IgnoreComponentEnabledState are
            // read. FilterWriteGroup, IncludeSystems and IncludeMetaChunks change nothing here,
            // whereas in Unity they filter by write groups or add system or meta-chunk entities.
            if ((d.Options & EntityQueryOptions.IncludePrefab) == 0 && r.Get(TypeManager.GetTypeIndex<Prefab>().Value) != null && !Mentions(TypeManager.GetTypeIndex<Prefab>())) return false;
            if ((d.Options & EntityQueryOptions.IncludeDisabledEntities) == 0 && r.Get(TypeManager.GetTypeIndex<Disabled>().Value) != null && !Mentions(TypeManager.GetTypeIndex<Disabled>())) return false;
            if (filter && (d.ChangeFilter.Length > 0 || m_ExtraChangeFilter.Length > 0))
            {
                uint v = FilterVersion;
                bool changed = false;
                foreach (var t in d.ChangeFilter) { var s = r.Get(t); if (s != null && s.Version > v) changed = true; }
                foreach (var t in m_ExtraChangeFilter) { var s = r.Get(t); if (s != null && s.Version > v) changed = true; }
                if (!changed) return false;
            }
            return true;
        }
        bool Mentions(TypeIndex t)
        {
            foreach (var c in m_Desc.All) if (c.TypeIndex == t) return true;
            foreach (var c in m_Desc.Present) if (c.TypeIndex == t) return true;
            return false;
        }

        internal List<Entity> Gather(bool filter, bool firstOnly = false)
        {
            var res = new List<Entity>();
            var m = m_Manager;
            if (m == null || m.m_Disposed) return res;
            List<int> best = null; bool all = false;
            foreach (var arr in new[] { m_Desc.All, m_Desc.Present, m_Desc.Disabled })
                foreach (var c in arr)
                {
                    int t = c.TypeIndex.Value;
                    var l = t < m.m_ByType.Length ? m.m_ByType[t] : null;
                    if (l == null) return res;
                    if (best == null || l.Count < best.Count) best = l;
                }
            if (best == null) all = true;
            if (all) { foreach (var r in m.m_Entities) if (r.Alive && Match(r, filter)) { res.Add(r.Entity); if (firstOnly) break; } }
            else foreach (var i in best.ToArray()) { var r = m.m_Entities[i]; if (r.Alive && Match(r, filter)) { res.Add(r.Entity); if (firstOnly) break; } }
            return res;
        }

        internal List<ArchetypeChunk> ToChunks(bool filter)
        {
            var groups = new List<ArchetypeChunk>();
            var byArch = new Dictionary<Archetype, List<Entity>>();
            foreach (var e in Gather(filter))
            {
                var a = m_Manager.GetArchetype(m_Manager.m_Entities[e.Index]);
                // All matching entities of one archetype go into a single chunk of any size. Unity
                // splits an archetype's entities over fixed-size chunks, so a query there may
                // yield several chunks per archetype.
                if (!byArch.TryGetValue(a, out var l)) { byArch[a] = l = new List<Entity>(); groups.Add(new ArchetypeChunk(m_Manager, a, l)); }
                l.Add(e);
            }
            return groups;
        }
    }

    public struct EntityQueryBuilder
    {
        internal sealed class Data
        {
            public List<ComponentType> All = new(), Any = new(), None = new(), Disabled = new(), Absent = new(), Present = new();
            public List<int> Change = new();
            public EntityQueryOptions Options;
            public SystemState State;
        }
        Data m_Data;
        Data D => m_Data ??= new Data();
        /// <summary>
        /// The allocator is ignored and Dispose below does nothing. In Unity, the builder's
        /// internal lists are allocated with this allocator and must be freed with Dispose.
        /// </summary>
        public EntityQueryBuilder(Allocator allocator) { m_Data = new Data(); }
        internal EntityQueryBuilder(SystemState state) { m_Data = new Data { State = state }; }

        EntityQueryBuilder Add(List<ComponentType> l, ComponentType c) { l.Add(c); return this; }
        public EntityQueryBuilder WithAll<T1>() => Add(D.All, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithAll<T1, T2>() => WithAll<T1>().WithAll<T2>();
        public EntityQueryBuilder WithAllRW<T1>() => Add(D.All, ComponentType.ReadWrite<T1>());
        public EntityQueryBuilder Reset() { var s = D.State; m_Data.All.Clear(); m_Data.Any.Clear(); m_Data.None.Clear(); m_Data.Disabled.Clear(); m_Data.Absent.Clear(); m_Data.Present.Clear(); m_Data.Change.Clear(); m_Data.Options = 0; m_Data.State = s; return this; }
        public void Dispose() { }

        internal EntityQueryDesc ToDesc() => new EntityQueryDesc
        {
            All = D.All.ToArray(), Any = D.Any.ToArray(), None = D.None.ToArray(), Disabled = D.Disabled.ToArray(), Absent = D.Absent.ToArray(),
            Present = D.Present.ToArray(), Options = D.Options, ChangeFilter = D.Change.ToArray(),
        }.Normalize();
        /// <summary>
        /// This parameterless Build falls back to the builder's own system or the current one.
        /// Unity's builder has no such overload and is built with an explicit SystemState,
        /// SystemBase or EntityManager.
        /// </summary>
        public EntityQuery Build() => (D.State ?? SystemState.Current ?? throw new InvalidOperationException("EntityQueryBuilder.Build() needs a system.")).GetEntityQuery(this);
    }

    public unsafe readonly struct RefRW<T> : IQueryTypeParameter where T : struct
    {
        readonly Slot m_Slot;
        internal RefRW(Slot slot) { m_Slot = slot; }
        public ref T ValueRW => ref Get();
        public ref readonly T ValueRO => ref Get();
        ref T Get()
        {
            if (m_Slot == null) throw new NullReferenceException($"RefRW<{typeof(T).Name}> is not valid.");
            if (m_Slot.Ptr != null) return ref Unsafe.AsRef<T>(m_Slot.Ptr);
            m_Slot.Box ??= default(T);
            return ref Unsafe.Unbox<T>(m_Slot.Box);
        }
    }

    public unsafe readonly struct RefRO<T> : IQueryTypeParameter where T : struct
    {
        readonly Slot m_Slot;
        internal RefRO(Slot slot) { m_Slot = slot; }
        public ref readonly T ValueRO
        {
            get
            {
                if (m_Slot == null) throw new NullReferenceException($"RefRO<{typeof(T).Name}> is not valid.");
                if (m_Slot.Ptr != null) return ref Unsafe.AsRef<T>(m_Slot.Ptr);
                m_Slot.Box ??= default(T);
                return ref Unsafe.Unbox<T>(m_Slot.Box);
            }
        }
    }

    public readonly struct EnabledRefRW<T> : IQueryTypeParameter where T : struct, IEnableableComponent
    {
        readonly Slot m_Slot;
        internal EnabledRefRW(Slot slot) { m_Slot = slot; }
        public ref bool ValueRW => ref m_Slot.Enabled;
    }

    public readonly struct EnabledRefRO<T> : IQueryTypeParameter where T : struct, IEnableableComponent
    {
        readonly Slot m_Slot;
        internal EnabledRefRO(Slot slot) { m_Slot = slot; }
        public bool ValueRO => m_Slot.Enabled;
    }

    public unsafe struct DynamicBuffer<T> : IQueryTypeParameter, IEnumerable<T> where T : struct
    {
        internal BufferHeader* m_Header;
        internal DynamicBuffer(BufferHeader* header) { m_Header = header; }
        static int Size => Unsafe.SizeOf<T>();
        public int Length { get => m_Header->Length; set => ResizeUninitialized(value); }
        void Check(int i) { if ((uint)i >= (uint)m_Header->Length) throw new IndexOutOfRangeException($"Index {i} is out of range of DynamicBuffer<{typeof(T).Name}> of length {m_Header->Length}."); }
        public T this[int index] { get { Check(index); return Unsafe.Read<T>(m_Header->Ptr + index * Size); } set { Check(index); Unsafe.Write(m_Header->Ptr + index * Size, value); } }
        public int Add(T item) { int i = m_Header->Length; BufferHeader.Resize(m_Header, i + 1, Size); Unsafe.Write(m_Header->Ptr + i * Size, item); return i; }
        public void RemoveAt(int index) => RemoveRange(index, 1);
        public void RemoveRange(int index, int count)
        {
            int n = m_Header->Length;
            if (index < 0 || count < 0 || index + count > n) throw new IndexOutOfRangeException();
            Buffer.MemoryCopy(m_Header->Ptr + (index + count) * Size, m_Header->Ptr + index * Size, (n - index - count) * Size, (n - index - count) * Size);
            m_Header->Length = n - count;
        }
        /// <summary>
        /// BufferHeader.Resize zero-fills any new elements, so grown elements here always read as
        /// default. Unity's ResizeUninitialized leaves that memory uninitialized.
        /// </summary>
        public void ResizeUninitialized(int length) => BufferHeader.Resize(m_Header, length, Size);
        internal T[] ToArrayManaged() { var a = new T[Length]; for (int i = 0; i < a.Length; i++) a[i] = this[i]; return a; }
        public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Length; i++) yield return this[i]; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
