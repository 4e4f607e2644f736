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

        public bool IsCreated => m_Manager != null && !m_Manager.m_Disposed;
        public bool IsEmpty => Gather(true, true).Count == 0;
        public bool IsEmptyIgnoreFilter => Gather(false, true).Count == 0;
        public int CalculateEntityCount() => Gather(true).Count;
        public int CalculateEntityCountWithoutFiltering() => Gather(false).Count;
        public int CalculateChunkCount() => ToChunks(true).Count;
        public void Dispose() { }
        public void CompleteDependency() { }
        public void ResetFilter() { m_ExtraChangeFilter = Array.Empty<int>(); }
        public void SetChangedVersionFilter(ComponentType type) { m_ExtraChangeFilter = new[] { type.TypeIndex.Value }; }
        public void AddChangedVersionFilter(ComponentType type) { var l = new List<int>(m_ExtraChangeFilter) { type.TypeIndex.Value }; m_ExtraChangeFilter = l.ToArray(); }
        public void SetChangedFilterRequiredVersion(uint version) { m_ChangeVersionOverride = version; }
        public EntityQueryDesc GetEntityQueryDesc() => m_Desc;

        public NativeArray<Entity> ToEntityArray(Allocator allocator)
        {
            var l = Gather(true);
            var a = new NativeArray<Entity>(l.Count, allocator);
            for (int i = 0; i < l.Count; i++) a[i] = l[i];
            return a;
        }
        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData
        {
            var l = Gather(true);
            var a = new NativeArray<T>(l.Count, allocator);
            for (int i = 0; i < l.Count; i++) a[i] = m_Manager.GetComponentDataAny<T>(l[i]);
            return a;
        }
        public NativeArray<ArchetypeChunk> ToArchetypeChunkArray(Allocator allocator)
        {
            var l = ToChunks(true);
            var a = new NativeArray<ArchetypeChunk>(l.Count, allocator);
            for (int i = 0; i < l.Count; i++) a[i] = l[i];
            return a;
        }
        public void CopyFromComponentDataArray<T>(NativeArray<T> values) where T : struct, IComponentData
        {
            var l = Gather(true);
            for (int i = 0; i < l.Count && i < values.Length; i++) m_Manager.SetComponentDataAny(l[i], values[i]);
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
        public void SetSingleton<T>(T value) where T : struct, IComponentData => m_Manager.SetComponentDataAny(SingleEntity(typeof(T)), value);
        public bool TryGetSingleton<T>(out T value) where T : struct
        {
            var l = Gather(true);
            value = l.Count == 1 ? m_Manager.GetComponentDataAny<T>(l[0]) : default;
            return l.Count == 1;
        }
        public bool TryGetSingletonRW<T>(out RefRW<T> value) where T : struct, IComponentData
        {
            var l = Gather(true);
            value = l.Count == 1 ? new RefRW<T>(m_Manager.SlotOrThrow<T>(l[0])) : default;
            return l.Count == 1;
        }
        public bool TryGetSingletonEntity<T>(out Entity e) { var l = Gather(true); e = l.Count == 1 ? l[0] : Entity.Null; return l.Count == 1; }
        public bool HasSingleton<T>() => Gather(true).Count == 1;
        public DynamicBuffer<T> GetSingletonBuffer<T>(bool isReadOnly = false) where T : struct, IBufferElementData => m_Manager.GetBuffer<T>(SingleEntity(typeof(T)), isReadOnly);
        public bool TryGetSingletonBuffer<T>(out DynamicBuffer<T> buffer, bool isReadOnly = false) where T : struct, IBufferElementData
        {
            var l = Gather(true);
            buffer = l.Count == 1 ? m_Manager.GetBuffer<T>(l[0], isReadOnly) : default;
            return l.Count == 1;
        }
        public bool Matches(Entity e) { var r = m_Manager.Rec(e); return r != null && Match(r, true); }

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
        public EntityQueryBuilder(Allocator allocator) { m_Data = new Data(); }
        internal EntityQueryBuilder(SystemState state) { m_Data = new Data { State = state }; }

        EntityQueryBuilder Add(List<ComponentType> l, ComponentType c) { l.Add(c); return this; }
        public EntityQueryBuilder WithAll<T1>() => Add(D.All, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithAll<T1, T2>() => WithAll<T1>().WithAll<T2>();
        public EntityQueryBuilder WithAll<T1, T2, T3>() => WithAll<T1, T2>().WithAll<T3>();
        public EntityQueryBuilder WithAll<T1, T2, T3, T4>() => WithAll<T1, T2, T3>().WithAll<T4>();
        public EntityQueryBuilder WithAllRW<T1>() => Add(D.All, ComponentType.ReadWrite<T1>());
        public EntityQueryBuilder WithAllRW<T1, T2>() => WithAllRW<T1>().WithAllRW<T2>();
        public EntityQueryBuilder WithAny<T1>() => Add(D.Any, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithAny<T1, T2>() => WithAny<T1>().WithAny<T2>();
        public EntityQueryBuilder WithAny<T1, T2, T3>() => WithAny<T1, T2>().WithAny<T3>();
        public EntityQueryBuilder WithAnyRW<T1>() => Add(D.Any, ComponentType.ReadWrite<T1>());
        public EntityQueryBuilder WithNone<T1>() => Add(D.None, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithNone<T1, T2>() => WithNone<T1>().WithNone<T2>();
        public EntityQueryBuilder WithNone<T1, T2, T3>() => WithNone<T1, T2>().WithNone<T3>();
        public EntityQueryBuilder WithDisabled<T1>() => Add(D.Disabled, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithDisabledRW<T1>() => Add(D.Disabled, ComponentType.ReadWrite<T1>());
        public EntityQueryBuilder WithAbsent<T1>() => Add(D.Absent, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithPresent<T1>() => Add(D.Present, ComponentType.ReadOnly<T1>());
        public EntityQueryBuilder WithPresent<T1, T2>() => WithPresent<T1>().WithPresent<T2>();
        public EntityQueryBuilder WithPresentRW<T1>() => Add(D.Present, ComponentType.ReadWrite<T1>());
        public EntityQueryBuilder WithAll(ref NativeList<ComponentType> types) { for (int i = 0; i < types.Length; i++) D.All.Add(types[i]); return this; }
        public EntityQueryBuilder WithChangeFilter<T1>() { D.Change.Add(TypeManager.GetTypeIndex<T1>().Value); return this; }
        public EntityQueryBuilder WithOptions(EntityQueryOptions options) { D.Options = options; return this; }
        public EntityQueryBuilder AddAdditionalQuery() => this;
        public EntityQueryBuilder Reset() { var s = D.State; m_Data.All.Clear(); m_Data.Any.Clear(); m_Data.None.Clear(); m_Data.Disabled.Clear(); m_Data.Absent.Clear(); m_Data.Present.Clear(); m_Data.Change.Clear(); m_Data.Options = 0; m_Data.State = s; return this; }
        public void Dispose() { }

        internal EntityQueryDesc ToDesc() => new EntityQueryDesc
        {
            All = D.All.ToArray(), Any = D.Any.ToArray(), None = D.None.ToArray(), Disabled = D.Disabled.ToArray(), Absent = D.Absent.ToArray(),
            Present = D.Present.ToArray(), Options = D.Options, ChangeFilter = D.Change.ToArray(),
        }.Normalize();
        public EntityQuery Build(ref SystemState state) => state.GetEntityQuery(this);
        public EntityQuery Build(SystemBase system) => system.CheckedStateRef.GetEntityQuery(this);
        public EntityQuery Build(EntityManager manager) => new EntityQuery(manager, ToDesc(), null);
        public EntityQuery Build() => (D.State ?? SystemState.Current ?? throw new InvalidOperationException("EntityQueryBuilder.Build() needs a system.")).GetEntityQuery(this);
    }

    public unsafe readonly struct RefRW<T> : IQueryTypeParameter where T : struct
    {
        readonly Slot m_Slot;
        internal RefRW(Slot slot) { m_Slot = slot; }
        public bool IsValid => m_Slot != null;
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
        public bool IsValid => m_Slot != null;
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
        public bool IsValid => m_Slot != null;
        public ref bool ValueRW => ref m_Slot.Enabled;
        public bool ValueRO => m_Slot.Enabled;
    }

    public readonly struct EnabledRefRO<T> : IQueryTypeParameter where T : struct, IEnableableComponent
    {
        readonly Slot m_Slot;
        internal EnabledRefRO(Slot slot) { m_Slot = slot; }
        public bool IsValid => m_Slot != null;
        public bool ValueRO => m_Slot.Enabled;
    }

    public unsafe struct DynamicBuffer<T> : IQueryTypeParameter, IEnumerable<T> where T : struct
    {
        internal BufferHeader* m_Header;
        internal DynamicBuffer(BufferHeader* header) { m_Header = header; }
        static int Size => Unsafe.SizeOf<T>();
        public bool IsCreated => m_Header != null;
        public int Length { get => m_Header->Length; set => ResizeUninitialized(value); }
        public int Capacity { get => m_Header->Capacity; set => BufferHeader.EnsureCapacity(m_Header, value, Size); }
        public bool IsEmpty => Length == 0;
        void Check(int i) { if ((uint)i >= (uint)m_Header->Length) throw new IndexOutOfRangeException($"Index {i} is out of range of DynamicBuffer<{typeof(T).Name}> of length {m_Header->Length}."); }
        public T this[int index] { get { Check(index); return Unsafe.Read<T>(m_Header->Ptr + index * Size); } set { Check(index); Unsafe.Write(m_Header->Ptr + index * Size, value); } }
        public ref T ElementAt(int index) { Check(index); return ref Unsafe.AsRef<T>(m_Header->Ptr + index * Size); }
        public int Add(T item) { int i = m_Header->Length; BufferHeader.Resize(m_Header, i + 1, Size); Unsafe.Write(m_Header->Ptr + i * Size, item); return i; }
        public void AddRange(NativeArray<T> items) { for (int i = 0; i < items.Length; i++) Add(items[i]); }
        public void Insert(int index, T item)
        {
            int n = m_Header->Length;
            if ((uint)index > (uint)n) throw new IndexOutOfRangeException();
            BufferHeader.Resize(m_Header, n + 1, Size);
            Buffer.MemoryCopy(m_Header->Ptr + index * Size, m_Header->Ptr + (index + 1) * Size, (n - index) * Size, (n - index) * Size);
            Unsafe.Write(m_Header->Ptr + index * Size, item);
        }
        public void RemoveAt(int index) => RemoveRange(index, 1);
        public void RemoveRange(int index, int count)
        {
            int n = m_Header->Length;
            if (index < 0 || count < 0 || index + count > n) throw new IndexOutOfRangeException();
            Buffer.MemoryCopy(m_Header->Ptr + (index + count) * Size, m_Header->Ptr + index * Size, (n - index - count) * Size, (n - index - count) * Size);
            m_Header->Length = n - count;
        }
        public void RemoveAtSwapBack(int index) { Check(index); int last = m_Header->Length - 1; this[index] = this[last]; m_Header->Length = last; }
        public void Clear() => m_Header->Length = 0;
        public void ResizeUninitialized(int length) => BufferHeader.Resize(m_Header, length, Size);
        public void Resize(int length, NativeArrayOptions options) => BufferHeader.Resize(m_Header, length, Size);
        public void EnsureCapacity(int capacity) => BufferHeader.EnsureCapacity(m_Header, capacity, Size);
        public void TrimExcess() { }
        public void* GetUnsafePtr() => m_Header->Ptr;
        public void* GetUnsafeReadOnlyPtr() => m_Header->Ptr;
        public DynamicBuffer<U> Reinterpret<U>() where U : struct
        {
            if (Unsafe.SizeOf<U>() != Size) throw new InvalidOperationException("Reinterpret needs equal element sizes.");
            return new DynamicBuffer<U>(m_Header);
        }
        public NativeArray<T> ToNativeArray(Allocator allocator)
        {
            var a = new NativeArray<T>(Length, allocator);
            for (int i = 0; i < Length; i++) a[i] = this[i];
            return a;
        }
        public NativeArray<T> AsNativeArray() => new NativeArray<T>(m_Header->Ptr, m_Header->Length);
        public void CopyFrom(DynamicBuffer<T> other) { ResizeUninitialized(other.Length); for (int i = 0; i < other.Length; i++) this[i] = other[i]; }
        public void CopyFrom(NativeArray<T> other) { ResizeUninitialized(other.Length); for (int i = 0; i < other.Length; i++) this[i] = other[i]; }
        public void CopyFrom(T[] other) { ResizeUninitialized(other.Length); for (int i = 0; i < other.Length; i++) this[i] = other[i]; }
        internal T[] ToArrayManaged() { var a = new T[Length]; for (int i = 0; i < a.Length; i++) a[i] = this[i]; return a; }
        public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Length; i++) yield return this[i]; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
