// Stand-in for Unity.Entities worlds and systems: World, WorldUnmanaged, SystemState, SystemBase, ISystem, groups, DefaultWorldInitialization.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity.Core;
using Unity.Jobs;

namespace Unity.Entities
{
    public partial class World : IDisposable
    {
        static readonly List<World> s_All = new List<World>();
        public static IReadOnlyList<World> All => s_All;
        public static World DefaultGameObjectInjectionWorld { get; set; }

        public string Name { get; }
        public WorldFlags Flags { get; }
        public bool IsCreated { get; private set; }
        public EntityManager EntityManager { get; }
        public WorldUnmanaged Unmanaged => new WorldUnmanaged(this);
        public float MaximumDeltaTime { get; set; } = 1f / 3f;
        internal uint GlobalSystemVersion = 1;
        internal readonly List<ComponentSystemBase> m_Systems = new List<ComponentSystemBase>();
        readonly Dictionary<Type, ComponentSystemBase> m_ByType = new Dictionary<Type, ComponentSystemBase>();
        TimeData m_Time;
        readonly Stack<TimeData> m_TimeStack = new Stack<TimeData>();

        public World(string name, WorldFlags flags = WorldFlags.Simulation)
        {
            Name = name; Flags = flags;
            EntityManager = new EntityManager(this);
            IsCreated = true;
            s_All.Add(this);
        }

        public override string ToString() => Name;
        public TimeData Time => m_Time;
        public void SetTime(TimeData time) => m_Time = time;
        public void PushTime(TimeData time) { m_TimeStack.Push(m_Time); m_Time = time; }
        public void PopTime() { if (m_TimeStack.Count > 0) m_Time = m_TimeStack.Pop(); }

        internal uint WriteVersion => SystemState.Current != null && SystemState.Current.m_World == this ? GlobalSystemVersion : ++GlobalSystemVersion;

        public ComponentSystemBase GetExistingSystemManaged(Type type)
        {
            if (m_ByType.TryGetValue(type, out var s)) return s;
            foreach (var sys in m_Systems) if (type.IsInstanceOfType(sys)) return sys;
            return null;
        }
        public T GetExistingSystemManaged<T>() where T : ComponentSystemBase => (T)GetExistingSystemManaged(typeof(T));
        public SystemHandle GetExistingSystem(Type type) => m_ByType.TryGetValue(type, out var s) ? s.SystemHandle : SystemHandle.Null;
        public void DestroySystemManaged(ComponentSystemBase system)
        {
            if (!m_Systems.Remove(system)) return;
            if (m_ByType.TryGetValue(system.m_Type, out var s) && s == system) m_ByType.Remove(system.m_Type);
            foreach (var g in m_Systems.OfType<ComponentSystemGroup>()) g.RemoveSystemFromUpdateList(system);
            system.InternalDestroy();
        }

        internal ComponentSystemBase CreateSystemInternal(Type type)
        {
            if (!IsCreated) throw new InvalidOperationException($"World '{Name}' is disposed.");
            var sys = InstantiateSystem(type);
            AddSystemInstance(sys, type);
            if (!sys.InternalCreate()) { DestroySystemManaged(sys); }
            return sys;
        }
        internal ComponentSystemBase InstantiateSystem(Type type)
        {
            if (typeof(ComponentSystemBase).IsAssignableFrom(type)) return (ComponentSystemBase)Activator.CreateInstance(type, true);
            if (typeof(ISystem).IsAssignableFrom(type) && type.IsValueType) return new UnmanagedSystem(Activator.CreateInstance(type));
            throw new ArgumentException($"{type} is not a system type.");
        }
        internal void AddSystemInstance(ComponentSystemBase sys, Type type)
        {
            sys.m_Type = type;
            sys.m_State = new SystemState(this, sys);
            m_Systems.Add(sys);
            m_ByType[type] = sys;
        }

        public void Update()
        {
            if (!IsCreated) return;
            GetExistingSystemManaged<InitializationSystemGroup>()?.Update();
            if (IsCreated) GetExistingSystemManaged<SimulationSystemGroup>()?.Update();
            if (IsCreated) GetExistingSystemManaged<PresentationSystemGroup>()?.Update();
        }

        public void Dispose()
        {
            if (!IsCreated) return;
            for (int i = m_Systems.Count - 1; i >= 0; i--)
            {
                if (i >= m_Systems.Count) continue;
                try { m_Systems[i].InternalDestroy(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
            m_Systems.Clear(); m_ByType.Clear();
            EntityManager.DisposeAll();
            IsCreated = false;
            s_All.Remove(this);
            if (DefaultGameObjectInjectionWorld == this) DefaultGameObjectInjectionWorld = null;
        }

        public static void DisposeAllWorlds()
        {
            foreach (var w in s_All.ToArray()) w.Dispose();
            s_All.Clear();
            DefaultGameObjectInjectionWorld = null;
        }

        internal static void ResetStatics()
        {
            DisposeAllWorlds();
            SystemState.Current = null;
        }
    }

    public unsafe readonly partial struct WorldUnmanaged : IEquatable<WorldUnmanaged>
    {
        internal readonly World m_World;
        internal WorldUnmanaged(World world) { m_World = world; }
        public WorldFlags Flags => m_World.Flags;
        public TimeData Time => m_World.Time;
        public EntityManager EntityManager => m_World.EntityManager;
        public bool Equals(WorldUnmanaged o) => m_World == o.m_World;
        public override bool Equals(object o) => o is WorldUnmanaged w && Equals(w);
        public override int GetHashCode() => m_World?.GetHashCode() ?? 0;
    }

    public readonly struct SystemHandle : IEquatable<SystemHandle>
    {
        internal readonly ComponentSystemBase m_System;
        internal SystemHandle(ComponentSystemBase s) { m_System = s; }
        public static readonly SystemHandle Null;
        public bool Equals(SystemHandle o) => m_System == o.m_System;
        public override bool Equals(object o) => o is SystemHandle h && Equals(h);
        public override int GetHashCode() => m_System?.GetHashCode() ?? 0;
        public static bool operator ==(SystemHandle a, SystemHandle b) => a.m_System == b.m_System;
        public static bool operator !=(SystemHandle a, SystemHandle b) => a.m_System != b.m_System;
        public override string ToString() => m_System?.m_Type.Name ?? "SystemHandle.Null";
    }

    public sealed partial class SystemState
    {
        internal static SystemState Current;
        internal readonly World m_World;
        internal readonly ComponentSystemBase m_System;
        internal readonly List<EntityQuery> m_Queries = new List<EntityQuery>();
        internal readonly List<EntityQuery> m_Required = new List<EntityQuery>();
        internal SystemState(World world, ComponentSystemBase system) { m_World = world; m_System = system; }

        public World World => m_World;
        public WorldUnmanaged WorldUnmanaged => m_World.Unmanaged;
        public EntityManager EntityManager => m_World.EntityManager;
        public JobHandle Dependency { get; set; }
        public uint LastSystemVersion { get; internal set; }
        public void RequireForUpdate<T>() => RequireForUpdate(GetEntityQuery(new EntityQueryDesc { All = new[] { ComponentType.ReadOnly<T>() }, Options = EntityQueryOptions.IncludeSystems }.Normalize()));
        public void RequireForUpdate(EntityQuery query) { if (!m_Required.Contains(query)) m_Required.Add(query); }

        public EntityQuery GetEntityQuery(params ComponentType[] types) => Register(EntityQueryDesc.FromTypes(types));
        public EntityQuery GetEntityQuery(params EntityQueryDesc[] desc) => Register(desc[0].Normalize());
        public EntityQuery GetEntityQuery(EntityQueryBuilder builder) => Register(builder.ToDesc());
        EntityQuery Register(EntityQueryDesc d)
        {
            var q = new EntityQuery(EntityManager, d, this);
            m_Queries.Add(q);
            return q;
        }

        public bool ShouldRunSystem()
        {
            foreach (var q in m_Required) if (q.IsEmptyIgnoreFilter) return false;
            if (m_Required.Count == 0 && m_System.m_RequireMatching && m_Queries.Count > 0)
                return m_Queries.Any(q => !q.IsEmptyIgnoreFilter);
            return true;
        }
        public BufferTypeHandle<T> GetBufferTypeHandle<T>(bool isReadOnly = false) where T : struct, IBufferElementData => new BufferTypeHandle<T>(isReadOnly);
        public EntityTypeHandle GetEntityTypeHandle() => default;
    }

    public partial class World { }

    public interface ISystem
    {
        void OnCreate(ref SystemState state) { }
        void OnUpdate(ref SystemState state) { }
        void OnDestroy(ref SystemState state) { }
    }
    public interface ISystemStartStop
    {
        void OnStartRunning(ref SystemState state);
        void OnStopRunning(ref SystemState state);
    }

    public abstract partial class ComponentSystemBase
    {
        internal SystemState m_State;
        internal Type m_Type;
        internal bool m_Running, m_Created, m_RequireMatching;
        bool m_Enabled = true;

        public World World => m_State?.m_World;
        public EntityManager EntityManager => World.EntityManager;
        public bool Enabled { get => m_Enabled; set => m_Enabled = value; }
        public SystemHandle SystemHandle => new SystemHandle(this);
        public ref SystemState CheckedStateRef => ref m_State;

        protected virtual void OnCreate() { }
        protected virtual void OnStartRunning() { }
        protected virtual void OnStopRunning() { }
        protected virtual void OnDestroy() { }
        internal virtual void CallCreate() => OnCreate();
        internal virtual void CallStartRunning() => OnStartRunning();
        internal virtual void CallStopRunning() => OnStopRunning();
        internal virtual void CallUpdate() { }
        internal virtual void CallDestroy() => OnDestroy();

        internal bool InternalCreate()
        {
            m_RequireMatching = m_Type.IsDefined(typeof(RequireMatchingQueriesForUpdateAttribute), true);
            var prev = SystemState.Current;
            SystemState.Current = m_State;
            try { CallCreate(); m_Created = true; return true; }
            catch (Exception e) { UnityEngine.Debug.LogException(e); return false; }
            finally { SystemState.Current = prev; }
        }

        internal void InternalDestroy()
        {
            if (!m_Created) return;
            var prev = SystemState.Current;
            SystemState.Current = m_State;
            try { if (m_Running) { m_Running = false; CallStopRunning(); } CallDestroy(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            finally { m_Created = false; SystemState.Current = prev; }
        }

        public void Update()
        {
            var world = World;
            if (!m_Created || world == null || !world.IsCreated) return;
            var prev = SystemState.Current;
            SystemState.Current = m_State;
            try
            {
                bool run = m_Enabled && m_State.ShouldRunSystem();
                if (!run)
                {
                    if (m_Running) { m_Running = false; CallStopRunning(); }
                    return;
                }
                uint version = ++world.GlobalSystemVersion;
                try
                {
                    if (!m_Running) { m_Running = true; CallStartRunning(); }
                    CallUpdate();
                }
                finally { m_State.LastSystemVersion = version; }
            }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            finally { SystemState.Current = prev; }
        }
        public void RequireForUpdate<T>() => m_State.RequireForUpdate<T>();
        public void RequireForUpdate(EntityQuery query) => m_State.RequireForUpdate(query);
        public override string ToString() => m_Type?.Name ?? GetType().Name;
    }

    public abstract partial class SystemBase : ComponentSystemBase
    {
        protected abstract void OnUpdate();
        internal override void CallUpdate() => OnUpdate();
    }

    [DisableAutoCreation]
    internal sealed class UnmanagedSystem : ComponentSystemBase
    {
        internal readonly object m_Box;
        internal UnmanagedSystem(object box) { m_Box = box; }
        ISystem Sys => (ISystem)m_Box;
        internal override void CallCreate() => Sys.OnCreate(ref m_State);
        internal override void CallUpdate() => Sys.OnUpdate(ref m_State);
        internal override void CallDestroy() => Sys.OnDestroy(ref m_State);
        internal override void CallStartRunning() { if (m_Box is ISystemStartStop s) s.OnStartRunning(ref m_State); }
        internal override void CallStopRunning() { if (m_Box is ISystemStartStop s) s.OnStopRunning(ref m_State); }
    }

    public interface IRateManager
    {
        bool ShouldGroupUpdate(ComponentSystemGroup group);
    }

    public static class RateUtils
    {
        public sealed class FixedRateCatchUpManager : IRateManager
        {
            double m_Accumulated, m_LastElapsed = -1;
            bool m_Pushed;
            public FixedRateCatchUpManager(float timestep) { Timestep = timestep; }
            public float Timestep { get; set; }
            public bool ShouldGroupUpdate(ComponentSystemGroup group)
            {
                var world = group.World;
                if (m_Pushed) { world.PopTime(); m_Pushed = false; }
                var now = world.Time.ElapsedTime;
                if (m_LastElapsed < 0) { m_LastElapsed = now - Timestep; }
                // This stub caps the backlog at four timesteps, so after a long frame the group
                // runs at most four times. Unity bounds catch-up through World.MaximumDeltaTime
                // instead. For example, with a timestep of 1/60 and a 0.5 s gap, the accumulator
                // is clamped to 4/60, giving four runs.
                if (now != m_LastElapsed) { m_Accumulated += now - m_LastElapsed; m_LastElapsed = now; m_Accumulated = Math.Min(m_Accumulated, Timestep * 4); }
                if (m_Accumulated + 1e-6 < Timestep) return false;
                m_Accumulated -= Timestep;
                m_FixedElapsed += Timestep;
                world.PushTime(new TimeData(m_FixedElapsed, Timestep));
                m_Pushed = true;
                return true;
            }
            double m_FixedElapsed;
        }
    }

    [DisableAutoCreation]
    public partial class ComponentSystemGroup : SystemBase
    {
        internal readonly List<ComponentSystemBase> m_Children = new List<ComponentSystemBase>();
        bool m_Dirty;
        public IRateManager RateManager { get; set; }

        public void AddSystemToUpdateList(ComponentSystemBase system) { if (system != null && !m_Children.Contains(system)) { m_Children.Add(system); m_Dirty = true; } }
        public void RemoveSystemFromUpdateList(ComponentSystemBase system) { if (m_Children.Remove(system)) m_Dirty = true; }

        protected override void OnUpdate()
        {
            if (RateManager == null) { UpdateAllSystems(); return; }
            while (RateManager.ShouldGroupUpdate(this)) UpdateAllSystems();
        }

        protected void UpdateAllSystems()
        {
            if (m_Dirty) SortSystems();
            foreach (var s in m_Children.ToArray())
            {
                if (!World.IsCreated) return;
                if (m_Children.Contains(s)) s.Update();
            }
        }

        public void SortSystems()
        {
            m_Dirty = false;
            int Band(ComponentSystemBase s)
            {
                foreach (var a in s.m_Type.GetCustomAttributes<UpdateInGroupAttribute>(true))
                    if (a.GroupType.IsInstanceOfType(this)) return a.OrderFirst ? 0 : a.OrderLast ? 2 : 1;
                return 1;
            }
            var result = new List<ComponentSystemBase>();
            foreach (var band in new[] { 0, 1, 2 })
            {
                var items = m_Children.Where(s => Band(s) == band).OrderBy(s => s.m_Type.FullName, StringComparer.Ordinal).ToList();
                var after = items.ToDictionary(s => s, s => new HashSet<ComponentSystemBase>());
                ComponentSystemBase Find(Type t) => items.FirstOrDefault(x => x.m_Type == t);
                foreach (var s in items)
                {
                    foreach (var a in s.m_Type.GetCustomAttributes<UpdateAfterAttribute>(true)) { var o = Find(a.SystemType); if (o != null && o != s) after[s].Add(o); }
                    foreach (var a in s.m_Type.GetCustomAttributes<UpdateBeforeAttribute>(true)) { var o = Find(a.SystemType); if (o != null && o != s) after[o].Add(s); }
                }
                var done = new HashSet<ComponentSystemBase>();
                while (done.Count < items.Count)
                {
                    var next = items.FirstOrDefault(s => !done.Contains(s) && after[s].All(done.Contains));
                    // When the UpdateBefore and UpdateAfter attributes form a cycle, this stub
                    // logs a warning and places the first unplaced system anyway. Unity throws
                    // instead.
                    if (next == null)
                    {
                        next = items.First(s => !done.Contains(s));
                        UnityEngine.Debug.LogWarning($"Update order cycle in {m_Type?.Name} around {next}; order attributes ignored for it.");
                    }
                    done.Add(next); result.Add(next);
                }
            }
            m_Children.Clear();
            m_Children.AddRange(result);
        }
    }

    [WorldSystemFilter(WorldSystemFilterFlags.All, WorldSystemFilterFlags.Default)]
    public partial class InitializationSystemGroup : ComponentSystemGroup { }
    [WorldSystemFilter(WorldSystemFilterFlags.All, WorldSystemFilterFlags.Default)]
    public partial class SimulationSystemGroup : ComponentSystemGroup { }
    [WorldSystemFilter(WorldSystemFilterFlags.All, WorldSystemFilterFlags.Default)]
    public partial class PresentationSystemGroup : ComponentSystemGroup { }

    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(BeginSimulationEntityCommandBufferSystem))]
    public partial class FixedStepSimulationSystemGroup : ComponentSystemGroup
    {
        public FixedStepSimulationSystemGroup() { RateManager = new RateUtils.FixedRateCatchUpManager(1f / 60f); }
    }

    [UpdateInGroup(typeof(InitializationSystemGroup), OrderFirst = true)]
    [WorldSystemFilter(WorldSystemFilterFlags.All)]
    public partial class UpdateWorldTimeSystem : SystemBase
    {
        protected override void OnUpdate()
        {
            float dt = Math.Min(UnityEngine.Time.deltaTime, World.MaximumDeltaTime);
            World.SetTime(new TimeData(World.Time.ElapsedTime + dt, dt));
        }
    }

    public static class DefaultWorldInitialization
    {
        static List<Type> s_Systems;
        static int s_AssemblyCount = -1;
        static readonly Type[] s_Roots = { typeof(InitializationSystemGroup), typeof(SimulationSystemGroup), typeof(PresentationSystemGroup) };

        internal static List<Assembly> RelevantAssemblies()
        {
            var unity = typeof(World).Assembly;
            var name = unity.GetName().Name;
            var list = new List<Assembly> { unity };
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == unity || a.IsDynamic) continue;
                try { if (a.GetReferencedAssemblies().Any(r => r.Name == name)) list.Add(a); } catch { }
            }
            return list;
        }

        internal static List<Type> AllSystemTypes()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Systems != null && s_AssemblyCount == asms.Length) return s_Systems;
            var list = new List<Type>();
            foreach (var a in RelevantAssemblies())
                foreach (var t in TypeManager.SafeTypes(a))
                {
                    if (t.IsAbstract || t.ContainsGenericParameters || t.IsDefined(typeof(DisableAutoCreationAttribute), false)) continue;
                    if (a.IsDefined(typeof(DisableAutoCreationAttribute))) continue;
                    bool managed = typeof(ComponentSystemBase).IsAssignableFrom(t) && t.IsClass;
                    bool unmanaged = t.IsValueType && typeof(ISystem).IsAssignableFrom(t);
                    if (managed || unmanaged) list.Add(t);
                }
            list.Sort((x, y) => string.CompareOrdinal(x.FullName, y.FullName));
            s_AssemblyCount = asms.Length;
            return s_Systems = list;
        }

        internal static Type GroupOf(Type t) => t.GetCustomAttribute<UpdateInGroupAttribute>(true)?.GroupType ?? typeof(SimulationSystemGroup);

        internal static WorldSystemFilterFlags EffectiveFlags(Type t)
        {
            var own = t.GetCustomAttribute<WorldSystemFilterAttribute>(true);
            if (own != null) return own.FilterFlags;
            if (Array.IndexOf(s_Roots, t) >= 0) return WorldSystemFilterFlags.All;
            var g = GroupOf(t);
            for (int depth = 0; g != null && depth < 16; depth++)
            {
                var ga = g.GetCustomAttribute<WorldSystemFilterAttribute>(true);
                if (ga != null) return ga.ChildDefaultFilterFlags;
                if (Array.IndexOf(s_Roots, g) >= 0) break;
                g = GroupOf(g);
            }
            return WorldSystemFilterFlags.Default;
        }

        /// <summary>
        /// The requireExecuteAlways argument is ignored here, so every matching system is returned.
        /// In Unity, passing true keeps only systems marked to run in edit mode.
        /// </summary>
        public static IReadOnlyList<Type> GetAllSystems(WorldSystemFilterFlags filterFlags, bool requireExecuteAlways = false)
        {
            if (filterFlags == WorldSystemFilterFlags.Default) filterFlags = WorldSystemFilterFlags.LocalSimulation | WorldSystemFilterFlags.Presentation;
            return AllSystemTypes().Where(t => (EffectiveFlags(t) & filterFlags) != 0).ToList();
        }

        public static void AddSystemsToRootLevelSystemGroups(World world, params Type[] systemTypes) => AddSystemsToRootLevelSystemGroups(world, (IEnumerable<Type>)systemTypes);

        public static void AddSystemsToRootLevelSystemGroups(World world, IEnumerable<Type> systemTypes)
        {
            foreach (var r in s_Roots) if (world.GetExistingSystemManaged(r) == null) world.CreateSystemInternal(r);
            var wanted = systemTypes.Distinct().Where(t => Array.IndexOf(s_Roots, t) < 0).ToList();
            var placeable = new HashSet<Type>();
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (var t in wanted)
                {
                    if (placeable.Contains(t)) continue;
                    var g = GroupOf(t);
                    if (placeable.Contains(g) || world.GetExistingSystemManaged(g) is ComponentSystemGroup) { placeable.Add(t); changed = true; }
                }
            }
            var order = CreationOrder(wanted.Where(placeable.Contains).ToList());
            var created = new List<ComponentSystemBase>();
            foreach (var t in order)
            {
                if (world.GetExistingSystem(t) != SystemHandle.Null) continue;
                var s = world.InstantiateSystem(t);
                world.AddSystemInstance(s, t);
                created.Add(s);
            }
            foreach (var s in created)
            {
                if (!s.InternalCreate()) { world.DestroySystemManaged(s); continue; }
            }
            foreach (var s in created)
            {
                if (!world.m_Systems.Contains(s)) continue;
                var group = world.GetExistingSystemManaged(GroupOf(s.m_Type)) as ComponentSystemGroup;
                group?.AddSystemToUpdateList(s);
            }
        }

        static List<Type> CreationOrder(List<Type> types)
        {
            var result = new List<Type>();
            var state = new Dictionary<Type, int>();
            var set = new HashSet<Type>(types);
            void Visit(Type t)
            {
                if (state.TryGetValue(t, out var st)) return;
                state[t] = 1;
                foreach (var a in t.GetCustomAttributes<CreateAfterAttribute>(true)) if (set.Contains(a.SystemType)) Visit(a.SystemType);
                foreach (var o in types) foreach (var b in o.GetCustomAttributes<CreateBeforeAttribute>(true)) if (b.SystemType == t) Visit(o);
                state[t] = 2;
                result.Add(t);
            }
            foreach (var t in types.Where(typeof(ComponentSystemGroup).IsAssignableFrom)) Visit(t);
            foreach (var t in types) Visit(t);
            return result;
        }

        /// <summary>
        /// This stub only creates the world, sets it as the default and adds its systems. Unity's
        /// Initialize also appends the world to the player loop. Here the world advances only when
        /// something calls World.Update.
        /// </summary>
        public static World Initialize(string defaultWorldName, bool editorWorld = false)
        {
            var world = new World(defaultWorldName, editorWorld ? WorldFlags.Editor : WorldFlags.Game);
            World.DefaultGameObjectInjectionWorld = world;
            AddSystemsToRootLevelSystemGroups(world, GetAllSystems(WorldSystemFilterFlags.Default));
            return world;
        }
    }
}
