// Stand-in for Unity.Entities core types: Entity, component interfaces, attributes, flags, ComponentType, TypeManager.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Unity.Entities.CodeGeneratedRegistry;

namespace Unity.Entities
{
    public struct Entity : IEquatable<Entity>, IComparable<Entity>
    {
        public int Index;
        public int Version;
        public static readonly Entity Null;
        public bool Equals(Entity o) => Index == o.Index && Version == o.Version;
        public override bool Equals(object o) => o is Entity e && Equals(e);
        public override int GetHashCode() => Index * 397 ^ Version;
        public int CompareTo(Entity o) => Index != o.Index ? Index.CompareTo(o.Index) : Version.CompareTo(o.Version);
        public static bool operator ==(Entity a, Entity b) => a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !a.Equals(b);
        public override string ToString() => this == Null ? "Entity.Null" : $"Entity({Index}:{Version})";
    }

    public interface IQueryTypeParameter { }
    public interface IComponentData : IQueryTypeParameter { }
    public interface IBufferElementData { }
    public interface IEnableableComponent { }
    public interface ICustomBootstrap { bool Initialize(string defaultWorldName); }

    public struct Prefab : IComponentData { }
    public struct Disabled : IComponentData { }
    public struct Simulate : IComponentData, IEnableableComponent { }
    [InternalBufferCapacity(8)]
    public struct LinkedEntityGroup : IBufferElementData
    {
        public Entity Value;
        public static implicit operator LinkedEntityGroup(Entity e) => new LinkedEntityGroup { Value = e };
    }

    [Flags]
    public enum WorldFlags
    {
        None = 0, Game = 1, Editor = 2, Shadow = 4, Conversion = 8, Staging = 16, Streaming = 32, Simulation = 64,
        GameServer = Game | 256, GameClient = Game | 512, GameThinClient = Game | 1024,
    }

    [Flags]
    public enum WorldSystemFilterFlags : uint
    {
        LocalSimulation = 1, ServerSimulation = 2, ClientSimulation = 4, ThinClientSimulation = 8, Editor = 16,
        BakingSystem = 32, ProcessAfterLoad = 64, EntitySceneOptimizations = 128, Streaming = 256, Presentation = 512,
        Default = LocalSimulation | ServerSimulation | ClientSimulation,
        All = 0xFFFFFFFF,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateInGroupAttribute : Attribute
    {
        public UpdateInGroupAttribute(Type groupType) { GroupType = groupType; }
        public Type GroupType { get; }
        public bool OrderFirst { get; set; }
        public bool OrderLast { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateBeforeAttribute : Attribute { public UpdateBeforeAttribute(Type t) { SystemType = t; } public Type SystemType { get; } }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateAfterAttribute : Attribute { public UpdateAfterAttribute(Type t) { SystemType = t; } public Type SystemType { get; } }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class CreateAfterAttribute : Attribute { public CreateAfterAttribute(Type t) { SystemType = t; } public Type SystemType { get; } }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class CreateBeforeAttribute : Attribute { public CreateBeforeAttribute(Type t) { SystemType = t; } public Type SystemType { get; } }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class WorldSystemFilterAttribute : Attribute
    {
        public WorldSystemFilterAttribute(WorldSystemFilterFlags flags, WorldSystemFilterFlags childDefaultFlags = WorldSystemFilterFlags.Default) { FilterFlags = flags; ChildDefaultFilterFlags = childDefaultFlags; }
        public WorldSystemFilterFlags FilterFlags { get; }
        public WorldSystemFilterFlags ChildDefaultFilterFlags { get; }
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Assembly)]
    public sealed class DisableAutoCreationAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class RequireMatchingQueriesForUpdateAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class InternalBufferCapacityAttribute : Attribute { public InternalBufferCapacityAttribute(int capacity) { Capacity = capacity; } public int Capacity { get; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BakeDerivedTypesAttribute : Attribute { }

    /// <summary>
    /// Value is only the type's position in registration order, with 0 as Null, so it depends on
    /// which types were looked up first; Unity's TypeIndex also carries type flags in its upper
    /// bits.
    /// </summary>
    public readonly struct TypeIndex : IEquatable<TypeIndex>, IComparable<TypeIndex>
    {
        public readonly int Value;
        internal TypeIndex(int value) { Value = value; }
        public static readonly TypeIndex Null;
        internal TypeManager.Info Info => TypeManager.s_Infos[Value];
        public bool IsZeroSized => Value != 0 && Info.IsZeroSized;
        public bool IsEnableable => Value != 0 && Info.IsEnableable;
        public bool Equals(TypeIndex o) => Value == o.Value;
        public override bool Equals(object o) => o is TypeIndex t && t.Value == Value;
        public override int GetHashCode() => Value;
        public int CompareTo(TypeIndex o) => Value.CompareTo(o.Value);
        public static bool operator ==(TypeIndex a, TypeIndex b) => a.Value == b.Value;
        public static bool operator !=(TypeIndex a, TypeIndex b) => a.Value != b.Value;
        public override string ToString() => Value == 0 ? "TypeIndex.Null" : Info.Type.Name;
    }

    public struct ComponentType : IEquatable<ComponentType>
    {
        public enum AccessMode { ReadWrite, ReadOnly, Exclude }
        public TypeIndex TypeIndex;
        public AccessMode AccessModeType;
        public ComponentType(Type type, AccessMode accessMode = AccessMode.ReadWrite) { TypeIndex = TypeManager.GetTypeIndex(type); AccessModeType = accessMode; }
        public static ComponentType ReadWrite<T>() => new ComponentType { TypeIndex = TypeManager.GetTypeIndex<T>() };
        public static ComponentType ReadOnly<T>() => new ComponentType { TypeIndex = TypeManager.GetTypeIndex<T>(), AccessModeType = AccessMode.ReadOnly };
        public static ComponentType ReadWrite(Type t) => new ComponentType(t);
        public static ComponentType ReadOnly(Type t) => new ComponentType(t, AccessMode.ReadOnly);
        public static ComponentType FromTypeIndex(TypeIndex t) => new ComponentType { TypeIndex = t };
        public static implicit operator ComponentType(Type t) => new ComponentType(t);
        public bool IsZeroSized => TypeIndex.IsZeroSized;
        public Type GetManagedType() => TypeManager.GetType(TypeIndex);
        public bool Equals(ComponentType o) => TypeIndex == o.TypeIndex && AccessModeType == o.AccessModeType;
        public override bool Equals(object o) => o is ComponentType c && Equals(c);
        public override int GetHashCode() => TypeIndex.Value * 5 + (int)AccessModeType;
        public override string ToString() => TypeIndex.ToString() + (AccessModeType == AccessMode.ReadWrite ? "" : $" [{AccessModeType}]");
    }

    public static class TypeHash
    {
        public static ulong FNV1A64(string text)
        {
            ulong h = 14695981039346656037UL;
            foreach (var b in Encoding.UTF8.GetBytes(text ?? "")) { h ^= b; h *= 1099511628211UL; }
            return h;
        }
        /// <summary>
        /// Hashes only the full type name, so the values differ from Unity's stable type hashes,
        /// which also take in the type's field layout.
        /// </summary>
        public static ulong CalculateStableTypeHash(Type type) => FNV1A64(type.FullName);
    }

    public static unsafe partial class TypeManager
    {
        internal sealed class Info
        {
            public int Index;
            public Type Type;
            public int Size, ElementSize, BufferCapacity;
            public bool IsZeroSized, IsBuffer, IsEnableable, IsManaged, HasEntityFields;
            public ulong StableHash;
            public Func<IntPtr, object> Box;
            public Action<object, IntPtr> Write;
            public Func<object, object> Clone;
        }

        internal static readonly List<Info> s_Infos = new List<Info> { null };
        static readonly Dictionary<Type, int> s_ByType = new Dictionary<Type, int>();
        static readonly Dictionary<ulong, int> s_ByHash = new Dictionary<ulong, int>();
        static Dictionary<Type, ulong> s_RegistryHashes;
        static int s_RegistryAssemblyCount = -1;
        static readonly object s_Lock = new object();

        static class Cache<T> { public static readonly TypeIndex Value = GetTypeIndex(typeof(T)); }

        /// <summary>
        /// Does nothing here: each type is registered lazily on its first GetTypeIndex call, in the
        /// order types are asked for, whereas Unity's Initialize registers component types all at
        /// once.
        /// </summary>
        public static void Initialize() { }
        public static TypeIndex GetTypeIndex<T>() => Cache<T>.Value;
        public static TypeIndex GetTypeIndex(Type type)
        {
            lock (s_Lock)
            {
                if (s_ByType.TryGetValue(type, out var i)) return new TypeIndex(i);
                return new TypeIndex(Register(type).Index);
            }
        }
        public static Type GetType(TypeIndex t) => t.Value == 0 ? null : s_Infos[t.Value].Type;

        internal static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
        }

        static Dictionary<Type, ulong> RegistryHashes()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_RegistryHashes != null && s_RegistryAssemblyCount == asms.Length) return s_RegistryHashes;
            var d = new Dictionary<Type, ulong>();
            foreach (var a in asms)
            {
                Type reg;
                try { reg = a.GetType("Unity.Entities.CodeGeneratedRegistry.AssemblyTypeRegistry", false); } catch { continue; }
                var f = reg?.GetField("TypeRegistry", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (f?.GetValue(null) is TypeRegistry tr)
                    foreach (var e in tr.Entries) if (e.Type != null) d[e.Type] = e.StableTypeHash;
            }
            s_RegistryAssemblyCount = asms.Length;
            return s_RegistryHashes = d;
        }

        internal static ulong StableHashOf(Type t) => RegistryHashes().TryGetValue(t, out var h) ? h : TypeHash.CalculateStableTypeHash(t);

        static Info Register(Type type)
        {
            var info = new Info { Index = s_Infos.Count, Type = type };
            info.IsBuffer = typeof(IBufferElementData).IsAssignableFrom(type);
            info.IsEnableable = typeof(IEnableableComponent).IsAssignableFrom(type);
            info.IsManaged = !type.IsValueType || (bool)typeof(RuntimeHelpers).GetMethod(nameof(RuntimeHelpers.IsReferenceOrContainsReferences)).MakeGenericMethod(type).Invoke(null, null);
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.IsZeroSized = type.IsValueType && !info.IsBuffer && fields.Length == 0;
            int size = type.IsValueType ? (int)typeof(Unsafe).GetMethod(nameof(Unsafe.SizeOf)).MakeGenericMethod(type).Invoke(null, null) : IntPtr.Size;
            if (info.IsBuffer) { info.ElementSize = size; info.Size = sizeof(BufferHeader); info.BufferCapacity = type.GetCustomAttribute<InternalBufferCapacityAttribute>()?.Capacity ?? 128 / Math.Max(1, size); }
            else { info.Size = info.IsZeroSized ? 0 : size; info.ElementSize = info.Size; info.BufferCapacity = -1; }
            info.HasEntityFields = HasEntity(type, 0);
            info.StableHash = StableHashOf(type);
            if (type.IsValueType && !type.IsByRefLike && !type.ContainsGenericParameters)
            {
                var m = typeof(TypeManager).GetMethod(nameof(MakeOps), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
                m.Invoke(null, new object[] { info });
            }
            s_Infos.Add(info);
            s_ByType[type] = info.Index;
            s_ByHash[info.StableHash] = info.Index;
            return info;
        }

        static void MakeOps<T>(Info info) where T : struct
        {
            info.Box = p => Unsafe.Read<T>((void*)p);
            info.Write = (o, p) => Unsafe.Write((void*)p, (T)o);
            info.Clone = o => (T)o;
        }

        static bool HasEntity(Type t, int depth)
        {
            if (t == typeof(Entity)) return true;
            if (!t.IsValueType || t.IsPrimitive || t.IsEnum || depth > 6) return false;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType != t && HasEntity(f.FieldType, depth + 1)) return true;
            return false;
        }

        internal static object RemapEntities(object boxed, Func<Entity, Entity> remap)
        {
            if (boxed == null) return null;
            var t = boxed.GetType();
            if (t == typeof(Entity)) return remap((Entity)boxed);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType == typeof(Entity)) f.SetValue(boxed, remap((Entity)f.GetValue(boxed)));
                else if (f.FieldType.IsValueType && !f.FieldType.IsPrimitive && HasEntity(f.FieldType, 1)) f.SetValue(boxed, RemapEntities(f.GetValue(boxed), remap));
            }
            return boxed;
        }
    }
}

namespace Unity.Entities.CodeGeneratedRegistry
{
    public enum TypeCategory { ComponentData, BufferData, ISharedComponentData, EntityData, UnityEngineObject }
    public struct EntityOffsetInfo { public int Offset; }
    public struct TypeRegistryEntry
    {
        public Type Type;
        public TypeCategory Category;
        public Type[] RequiredComponents;
        public ulong StableTypeHash;
        public EntityOffsetInfo[] EntityOffsets;
        public EntityOffsetInfo[] BlobAssetRefOffsets;
        public int[] WriteGroups;
        public int BufferCapacity;
        public int ElementSize;
        public int TypeSize;
        public int MaximumChunkCapacity;
        public ulong MemoryOrdering;
    }
    public sealed class TypeRegistry
    {
        public IReadOnlyList<TypeRegistryEntry> Entries { get; private set; }
        public static TypeRegistry Create(TypeRegistryEntry[] entries) => new TypeRegistry { Entries = entries ?? Array.Empty<TypeRegistryEntry>() };
    }
}
