// Stand-in for Unity.Entities.EntityManager: entity storage (one unmanaged block per component), structural changes, enabled bits.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;

namespace Unity.Entities
{
    internal unsafe struct BufferHeader
    {
        public byte* Ptr;
        public int Length;
        public int Capacity;

        public static void EnsureCapacity(BufferHeader* h, int capacity, int elemSize)
        {
            if (capacity <= h->Capacity) return;
            int newCap = Math.Max(capacity, Math.Max(8, h->Capacity * 2));
            var p = (byte*)NativeMemory.AllocZeroed((nuint)(newCap * elemSize));
            if (h->Ptr != null) { Buffer.MemoryCopy(h->Ptr, p, newCap * elemSize, h->Length * elemSize); NativeMemory.Free(h->Ptr); }
            h->Ptr = p; h->Capacity = newCap;
        }
        public static void Resize(BufferHeader* h, int length, int elemSize)
        {
            EnsureCapacity(h, length, elemSize);
            if (length > h->Length) new Span<byte>(h->Ptr + h->Length * elemSize, (length - h->Length) * elemSize).Clear();
            h->Length = length;
        }
        public static void Free(BufferHeader* h) { if (h->Ptr != null) NativeMemory.Free(h->Ptr); h->Ptr = null; h->Length = h->Capacity = 0; }
    }

    internal sealed unsafe class Slot
    {
        public byte* Ptr;
        public object Box;
        public bool Enabled = true;
        /// <summary>
        /// Each component of each entity keeps its own change version here, so a write marks only
        /// that entity as changed. Unity keeps change versions per chunk, so one write there marks
        /// every entity in the same chunk as changed.
        /// </summary>
        public uint Version;
    }

    internal sealed class EntityRecord
    {
        public int Index, Version = 1;
        public bool Alive;
        public Slot[] Comps = Array.Empty<Slot>();
        public Archetype Arch;
        public string Name;
        public Entity Entity => new Entity { Index = Index, Version = Version };
        public Slot Get(int t) => t < Comps.Length ? Comps[t] : null;
    }

    internal sealed class Archetype
    {
        public int[] Types;
        public ComponentType[] ComponentTypes;
    }

    public sealed unsafe partial class EntityManager
    {
        internal readonly World m_World;
        internal readonly List<EntityRecord> m_Entities = new List<EntityRecord> { new EntityRecord() };
        readonly Stack<int> m_Free = new Stack<int>();
        internal List<int>[] m_ByType = new List<int>[64];
        readonly Dictionary<string, Archetype> m_Archetypes = new Dictionary<string, Archetype>();
        internal int m_StructuralVersion;
        internal bool m_Disposed;

        internal EntityManager(World world) { m_World = world; }
        internal uint WriteVersion => m_World.WriteVersion;

        internal EntityRecord Rec(Entity e)
        {
            if (e.Index <= 0 || e.Index >= m_Entities.Count) return null;
            var r = m_Entities[e.Index];
            return r.Alive && r.Version == e.Version ? r : null;
        }
        internal EntityRecord RecOrThrow(Entity e) => Rec(e) ?? throw new ArgumentException($"{e} does not exist in world '{m_World.Name}'.");

        internal List<int> TypeList(int t)
        {
            if (t >= m_ByType.Length) Array.Resize(ref m_ByType, Math.Max(t + 1, m_ByType.Length * 2));
            return m_ByType[t] ??= new List<int>();
        }

        public bool Exists(Entity e) => Rec(e) != null;
        public bool DoesEntityExist(Entity e) => Rec(e) != null;

        public Entity CreateEntity()
        {
            EntityRecord r;
            if (m_Free.Count > 0) { r = m_Entities[m_Free.Pop()]; r.Version++; }
            else { r = new EntityRecord { Index = m_Entities.Count }; m_Entities.Add(r); }
            r.Alive = true; r.Name = null; r.Arch = null;
            m_StructuralVersion++;
            AddRaw(r, TypeManager.GetTypeIndex<Simulate>().Value);
            return r.Entity;
        }
        public Entity CreateEntity(params ComponentType[] types)
        {
            var e = CreateEntity();
            var r = m_Entities[e.Index];
            if (types != null) foreach (var t in types) AddRaw(r, t.TypeIndex.Value);
            return e;
        }

        Archetype Intern(int[] sorted)
        {
            var key = string.Join(",", sorted);
            if (!m_Archetypes.TryGetValue(key, out var a))
            {
                a = new Archetype { Types = sorted, ComponentTypes = Array.ConvertAll(sorted, i => ComponentType.FromTypeIndex(new TypeIndex(i))) };
                m_Archetypes[key] = a;
            }
            return a;
        }
        internal Archetype GetArchetype(EntityRecord r)
        {
            if (r.Arch != null) return r.Arch;
            var l = new List<int>();
            for (int i = 0; i < r.Comps.Length; i++) if (r.Comps[i] != null) l.Add(i);
            return r.Arch = Intern(l.ToArray());
        }

        internal Slot AddRaw(EntityRecord r, int t)
        {
            var s = r.Get(t);
            if (s != null) return s;
            if (t >= r.Comps.Length) { var c = r.Comps; Array.Resize(ref c, Math.Max(t + 1, TypeManager.s_Infos.Count)); r.Comps = c; }
            var info = TypeManager.s_Infos[t];
            s = new Slot { Version = WriteVersion };
            if (info.IsManaged) s.Box = info.Type.IsValueType ? Activator.CreateInstance(info.Type) : null;
            else if (info.IsBuffer) s.Ptr = Alloc(sizeof(BufferHeader));
            else if (info.Size > 0) s.Ptr = Alloc(info.Size);
            r.Comps[t] = s;
            r.Arch = null;
            var list = TypeList(t);
            int pos = list.BinarySearch(r.Index);
            if (pos < 0) list.Insert(~pos, r.Index);
            m_StructuralVersion++;
            return s;
        }

        internal void RemoveRaw(EntityRecord r, int t)
        {
            var s = r.Get(t);
            if (s == null) return;
            FreeSlot(t, s);
            r.Comps[t] = null;
            r.Arch = null;
            var list = TypeList(t);
            int pos = list.BinarySearch(r.Index);
            if (pos >= 0) list.RemoveAt(pos);
            m_StructuralVersion++;
        }

        static readonly Dictionary<int, Stack<IntPtr>> s_Pool = new Dictionary<int, Stack<IntPtr>>();
        static byte* Alloc(int size)
        {
            lock (s_Pool)
                if (s_Pool.TryGetValue(size, out var st) && st.Count > 0) { var p = (byte*)st.Pop(); new Span<byte>(p, size).Clear(); return p; }
            return (byte*)NativeMemory.AllocZeroed((nuint)size);
        }
        static void FreeSlot(int t, Slot s)
        {
            if (s.Ptr != null)
            {
                var info = TypeManager.s_Infos[t];
                if (info.IsBuffer) BufferHeader.Free((BufferHeader*)s.Ptr);
                int size = info.IsBuffer ? sizeof(BufferHeader) : info.Size;
                new Span<byte>(s.Ptr, size).Clear();
                lock (s_Pool) { if (!s_Pool.TryGetValue(size, out var st)) s_Pool[size] = st = new Stack<IntPtr>(); st.Push((IntPtr)s.Ptr); }
                s.Ptr = null;
            }
            s.Box = null;
        }

        internal static void WriteBoxed(int t, Slot s, object value)
        {
            var info = TypeManager.s_Infos[t];
            if (info.IsManaged) s.Box = info.Clone != null && value != null ? info.Clone(value) : value;
            else if (s.Ptr != null && value != null && !info.IsBuffer) info.Write(value, (IntPtr)s.Ptr);
        }
        internal static object ReadBoxed(int t, Slot s)
        {
            var info = TypeManager.s_Infos[t];
            if (info.IsManaged) return s.Box;
            if (info.IsBuffer) return null;
            if (s.Ptr == null) return info.Type.IsValueType ? Activator.CreateInstance(info.Type) : null;
            return info.Box((IntPtr)s.Ptr);
        }

        internal ref T RefOf<T>(Slot s) where T : struct
        {
            if (s.Ptr != null) return ref Unsafe.AsRef<T>(s.Ptr);
            if (s.Box == null) s.Box = default(T);
            return ref Unsafe.Unbox<T>(s.Box);
        }

        public void DestroyEntity(Entity e)
        {
            var r = Rec(e);
            if (r == null) return;
            var leg = TypeManager.GetTypeIndex<LinkedEntityGroup>().Value;
            if (r.Get(leg) != null)
            {
                var group = GetBuffer<LinkedEntityGroup>(e).ToArrayManaged();
                foreach (var m in group) if (m.Value != e) DestroySingle(m.Value);
            }
            DestroySingle(e);
        }
        void DestroySingle(Entity e)
        {
            var r = Rec(e);
            if (r == null) return;
            for (int t = 0; t < r.Comps.Length; t++) if (r.Comps[t] != null) RemoveRaw(r, t);
            r.Alive = false; r.Arch = null; r.Name = null;
            m_Free.Push(r.Index);
            m_StructuralVersion++;
        }

        public Entity Instantiate(Entity prefab)
        {
            var src = RecOrThrow(prefab);
            var leg = TypeManager.GetTypeIndex<LinkedEntityGroup>().Value;
            if (src.Get(leg) == null) return CloneEntity(src, null);
            var members = GetBuffer<LinkedEntityGroup>(prefab).ToArrayManaged();
            var map = new Dictionary<Entity, Entity>();
            foreach (var m in members) if (Rec(m.Value) != null && !map.ContainsKey(m.Value)) map[m.Value] = CloneEntity(m_Entities[m.Value.Index], null);
            if (!map.ContainsKey(prefab)) map[prefab] = CloneEntity(src, null);
            Func<Entity, Entity> remap = x => map.TryGetValue(x, out var y) ? y : x;
            foreach (var c in map.Values) RemapEntityFields(m_Entities[c.Index], remap);
            return map[prefab];
        }

        Entity CloneEntity(EntityRecord src, object _)
        {
            var e = CreateEntity();
            var dst = m_Entities[e.Index];
            int prefabT = TypeManager.GetTypeIndex<Prefab>().Value;
            dst.Name = src.Name;
            for (int t = 0; t < src.Comps.Length; t++)
            {
                var s = src.Comps[t];
                if (s == null || t == prefabT) continue;
                var d = AddRaw(dst, t);
                CopySlot(t, s, d);
            }
            return e;
        }

        internal static void CopySlot(int t, Slot s, Slot d)
        {
            var info = TypeManager.s_Infos[t];
            d.Enabled = s.Enabled;
            if (info.IsManaged) d.Box = s.Box != null && info.Clone != null ? info.Clone(s.Box) : s.Box;
            else if (info.IsBuffer)
            {
                var sh = (BufferHeader*)s.Ptr; var dh = (BufferHeader*)d.Ptr;
                BufferHeader.Resize(dh, sh->Length, info.ElementSize);
                if (sh->Length > 0) Buffer.MemoryCopy(sh->Ptr, dh->Ptr, (long)sh->Length * info.ElementSize, (long)sh->Length * info.ElementSize);
            }
            else if (info.Size > 0) Buffer.MemoryCopy(s.Ptr, d.Ptr, info.Size, info.Size);
        }

        internal void RemapEntityFields(EntityRecord r, Func<Entity, Entity> remap)
        {
            for (int t = 0; t < r.Comps.Length; t++)
            {
                var s = r.Comps[t];
                if (s == null) continue;
                var info = TypeManager.s_Infos[t];
                if (!info.HasEntityFields) continue;
                if (info.IsBuffer)
                {
                    var h = (BufferHeader*)s.Ptr;
                    for (int i = 0; i < h->Length; i++)
                    {
                        var p = (IntPtr)(h->Ptr + i * info.ElementSize);
                        info.Write(TypeManager.RemapEntities(info.Box(p), remap), p);
                    }
                }
                else WriteBoxed(t, s, TypeManager.RemapEntities(ReadBoxed(t, s), remap));
            }
        }

        public void AddComponent<T>(Entity e) => AddRaw(RecOrThrow(e), TypeManager.GetTypeIndex<T>().Value);
        public void AddComponentData<T>(Entity e, T value) where T : struct, IComponentData
        {
            var r = RecOrThrow(e);
            int t = TypeManager.GetTypeIndex<T>().Value;
            var s = AddRaw(r, t);
            s.Version = WriteVersion;
            if (!TypeManager.s_Infos[t].IsZeroSized) RefOf<T>(s) = value;
        }
        internal void AddComponentDataAny<T>(Entity e, T value) where T : struct
        {
            int t = TypeManager.GetTypeIndex<T>().Value;
            var s = AddRaw(RecOrThrow(e), t);
            s.Version = WriteVersion;
            if (!TypeManager.s_Infos[t].IsZeroSized) RefOf<T>(s) = value;
        }
        public bool RemoveComponent<T>(Entity e) { var r = Rec(e); if (r == null) return false; int t = TypeManager.GetTypeIndex<T>().Value; bool had = r.Get(t) != null; RemoveRaw(r, t); return had; }
        public bool HasComponent<T>(Entity e) => Rec(e)?.Get(TypeManager.GetTypeIndex<T>().Value) != null;
        public bool HasComponent(Entity e, ComponentType type) => Rec(e)?.Get(type.TypeIndex.Value) != null;
        public bool HasBuffer<T>(Entity e) where T : struct, IBufferElementData => HasComponent<T>(e);

        internal Slot SlotOrThrow<T>(Entity e)
        {
            var s = RecOrThrow(e).Get(TypeManager.GetTypeIndex<T>().Value);
            if (s == null) throw new ArgumentException($"{e} does not have component {typeof(T).Name}.");
            return s;
        }
        public T GetComponentData<T>(Entity e) where T : struct, IComponentData
        {
            var s = SlotOrThrow<T>(e);
            return TypeManager.GetTypeIndex<T>().IsZeroSized ? default : RefOf<T>(s);
        }
        public void SetComponentData<T>(Entity e, T value) where T : struct, IComponentData
        {
            var s = SlotOrThrow<T>(e);
            s.Version = WriteVersion;
            if (!TypeManager.GetTypeIndex<T>().IsZeroSized) RefOf<T>(s) = value;
        }
        internal T GetComponentDataAny<T>(Entity e) where T : struct { var s = SlotOrThrow<T>(e); return TypeManager.GetTypeIndex<T>().IsZeroSized ? default : RefOf<T>(s); }
        internal void SetComponentDataAny<T>(Entity e, T value) where T : struct { var s = SlotOrThrow<T>(e); s.Version = WriteVersion; if (!TypeManager.GetTypeIndex<T>().IsZeroSized) RefOf<T>(s) = value; }

        public bool IsComponentEnabled<T>(Entity e) => Rec(e)?.Get(TypeManager.GetTypeIndex<T>().Value)?.Enabled ?? false;
        public bool IsComponentEnabled(Entity e, ComponentType type) => Rec(e)?.Get(type.TypeIndex.Value)?.Enabled ?? false;
        public void SetComponentEnabled<T>(Entity e, bool value) => SetComponentEnabled(e, ComponentType.ReadWrite<T>(), value);
        public void SetComponentEnabled(Entity e, ComponentType type, bool value)
        {
            var s = RecOrThrow(e).Get(type.TypeIndex.Value) ?? throw new ArgumentException($"{e} does not have component {type}.");
            if (!type.TypeIndex.IsEnableable) throw new ArgumentException($"{type} is not an enableable component.");
            s.Enabled = value;
        }

        public DynamicBuffer<T> AddBuffer<T>(Entity e) where T : struct, IBufferElementData
        {
            var s = AddRaw(RecOrThrow(e), TypeManager.GetTypeIndex<T>().Value);
            BufferHeader.Resize((BufferHeader*)s.Ptr, 0, Unsafe.SizeOf<T>());
            return new DynamicBuffer<T>((BufferHeader*)s.Ptr);
        }
        public DynamicBuffer<T> GetBuffer<T>(Entity e, bool isReadOnly = false) where T : struct, IBufferElementData
        {
            var s = SlotOrThrow<T>(e);
            if (!isReadOnly) s.Version = WriteVersion;
            // The returned buffer points straight at the slot's header. It stays usable across
            // later structural changes until this component is removed or the entity is destroyed.
            // Unity instead invalidates a DynamicBuffer after any structural change.
            return new DynamicBuffer<T>((BufferHeader*)s.Ptr);
        }
        public void SetName(Entity e, string name) { var r = Rec(e); if (r != null) r.Name = name; }

        public EntityQuery CreateEntityQuery(params ComponentType[] types) => new EntityQuery(this, EntityQueryDesc.FromTypes(types), null);
        /// <summary>
        /// Only the first description is used and any further ones are ignored. In Unity, a query
        /// built from several descriptions matches entities that fit any one of them.
        /// </summary>
        public EntityQuery CreateEntityQuery(params EntityQueryDesc[] desc) => new EntityQuery(this, desc[0].Normalize(), null);
        internal List<Entity> GetEntitiesWith(TypeIndex t, bool includePrefabs = false)
        {
            var res = new List<Entity>();
            if (t.Value >= m_ByType.Length || m_ByType[t.Value] == null) return res;
            int prefab = TypeManager.GetTypeIndex<Prefab>().Value;
            foreach (var i in m_ByType[t.Value]) { var r = m_Entities[i]; if (r.Alive && (includePrefabs || r.Get(prefab) == null)) res.Add(r.Entity); }
            return res;
        }

        internal void DisposeAll()
        {
            foreach (var r in m_Entities)
                for (int t = 0; t < r.Comps.Length; t++) if (r.Comps[t] != null) FreeSlot(t, r.Comps[t]);
            m_Entities.Clear();
            m_Disposed = true;
        }
    }
}
