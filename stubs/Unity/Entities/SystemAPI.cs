// Stand-in for Unity.Entities.SystemAPI: run-time queries and singleton/component access against the system being updated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Unity.Core;

namespace Unity.Entities
{
    internal static class QItem<T>
    {
        public static readonly TypeIndex Type;
        public static readonly bool Present, Write;
        public static readonly Func<EntityManager, EntityRecord, T> Get;
        static QItem()
        {
            var t = typeof(T);
            Type inner = t; string kind = "Value";
            if (t.IsGenericType)
            {
                var d = t.GetGenericTypeDefinition();
                if (d == typeof(RefRO<>)) kind = "RO"; else if (d == typeof(RefRW<>)) kind = "RW";
                else if (d == typeof(EnabledRefRO<>)) kind = "ERO"; else if (d == typeof(EnabledRefRW<>)) kind = "ERW";
                else if (d == typeof(DynamicBuffer<>)) kind = "Buf";
                if (kind != "Value") inner = t.GetGenericArguments()[0];
            }
            Type = TypeManager.GetTypeIndex(inner);
            Present = kind == "ERO" || kind == "ERW";
            Write = kind == "RW" || kind == "ERW" || kind == "Buf";
            var m = typeof(QueryHelpers).GetMethod(kind, BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(inner);
            Get = (Func<EntityManager, EntityRecord, T>)m.CreateDelegate(typeof(Func<EntityManager, EntityRecord, T>));
        }
    }

    internal static unsafe class QueryHelpers
    {
        static Slot S<C>(EntityRecord r) => r.Get(TypeManager.GetTypeIndex<C>().Value);
        static RefRO<C> RO<C>(EntityManager m, EntityRecord r) where C : struct => new RefRO<C>(S<C>(r));
        static RefRW<C> RW<C>(EntityManager m, EntityRecord r) where C : struct { var s = S<C>(r); s.Version = m.WriteVersion; return new RefRW<C>(s); }
        static EnabledRefRO<C> ERO<C>(EntityManager m, EntityRecord r) where C : struct, IEnableableComponent => new EnabledRefRO<C>(S<C>(r));
        static EnabledRefRW<C> ERW<C>(EntityManager m, EntityRecord r) where C : struct, IEnableableComponent => new EnabledRefRW<C>(S<C>(r));
        static DynamicBuffer<C> Buf<C>(EntityManager m, EntityRecord r) where C : struct { var s = S<C>(r); s.Version = m.WriteVersion; return new DynamicBuffer<C>((BufferHeader*)s.Ptr); }
        static C Value<C>(EntityManager m, EntityRecord r) where C : struct => TypeManager.GetTypeIndex<C>().IsZeroSized ? default : m.RefOf<C>(S<C>(r));
    }

    public abstract class QueryEnumerableBase<TSelf> where TSelf : QueryEnumerableBase<TSelf>
    {
        internal readonly SystemState m_State;
        internal readonly List<ComponentType> m_All = new(), m_Any = new(), m_None = new(), m_Present = new(), m_Disabled = new(), m_Absent = new();
        internal readonly List<int> m_Change = new();
        internal EntityQueryOptions m_Options;
        internal QueryEnumerableBase(params (TypeIndex t, bool present)[] items)
        {
            m_State = SystemState.Current ?? throw new InvalidOperationException("SystemAPI.Query can only be used while a system is updating.");
            foreach (var (t, present) in items) (present ? m_Present : m_All).Add(ComponentType.FromTypeIndex(t));
        }
        internal QueryEnumerableBase(QueryEnumerableBase<TSelf> o)
        {
            m_State = o.m_State; m_All.AddRange(o.m_All); m_Any.AddRange(o.m_Any); m_None.AddRange(o.m_None); m_Present.AddRange(o.m_Present);
            m_Disabled.AddRange(o.m_Disabled); m_Absent.AddRange(o.m_Absent); m_Change.AddRange(o.m_Change); m_Options = o.m_Options;
        }
        internal QueryEnumerableBase(SystemState s, List<ComponentType>[] lists, List<int> change, EntityQueryOptions options)
        {
            m_State = s; m_All.AddRange(lists[0]); m_Any.AddRange(lists[1]); m_None.AddRange(lists[2]); m_Present.AddRange(lists[3]);
            m_Disabled.AddRange(lists[4]); m_Absent.AddRange(lists[5]); m_Change.AddRange(change); m_Options = options;
        }
        internal List<ComponentType>[] Lists => new[] { m_All, m_Any, m_None, m_Present, m_Disabled, m_Absent };
        TSelf Add(List<ComponentType> l, params Type[] types) { foreach (var t in types) l.Add(ComponentType.ReadOnly(t)); return (TSelf)this; }
        public TSelf WithAll<A>() => Add(m_All, typeof(A));
        public TSelf WithAll<A, B>() => Add(m_All, typeof(A), typeof(B));
        public TSelf WithPresent<A>() => Add(m_Present, typeof(A));
        public TSelf WithChangeFilter<A>() { m_Change.Add(TypeManager.GetTypeIndex<A>().Value); return (TSelf)this; }

        internal IEnumerable<EntityRecord> Records()
        {
            var desc = new EntityQueryDesc
            {
                All = m_All.ToArray(), Any = m_Any.ToArray(), None = m_None.ToArray(), Present = m_Present.ToArray(), Disabled = m_Disabled.ToArray(),
                Absent = m_Absent.ToArray(), Options = m_Options, ChangeFilter = m_Change.ToArray(),
            }.Normalize();
            var q = new EntityQuery(m_State.EntityManager, desc, m_State);
            var m = m_State.EntityManager;
            foreach (var e in q.Gather(true))
            {
                var r = m.Rec(e);
                if (r != null) yield return r;
            }
        }
        internal EntityManager M => m_State.EntityManager;
    }
    public sealed class QueryEnumerable<T1> : QueryEnumerableBase<QueryEnumerable<T1>>, IEnumerable<T1>
    {
        internal QueryEnumerable() : base((QItem<T1>.Type, QItem<T1>.Present)) { }
        public QueryEnumerableWithEntity<T1> WithEntityAccess() => new QueryEnumerableWithEntity<T1>(m_State, Lists, m_Change, m_Options);
        public IEnumerator<T1> GetEnumerator() { foreach (var r in Records()) yield return QItem<T1>.Get(M, r); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerableWithEntity<T1> : QueryEnumerableBase<QueryEnumerableWithEntity<T1>>, IEnumerable<(T1, Entity)>
    {
        internal QueryEnumerableWithEntity(SystemState s, List<ComponentType>[] l, List<int> c, EntityQueryOptions o) : base(s, l, c, o) { }
        public IEnumerator<(T1, Entity)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), r.Entity); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerable<T1, T2> : QueryEnumerableBase<QueryEnumerable<T1, T2>>, IEnumerable<(T1, T2)>
    {
        internal QueryEnumerable() : base((QItem<T1>.Type, QItem<T1>.Present), (QItem<T2>.Type, QItem<T2>.Present)) { }
        public QueryEnumerableWithEntity<T1, T2> WithEntityAccess() => new QueryEnumerableWithEntity<T1, T2>(m_State, Lists, m_Change, m_Options);
        public IEnumerator<(T1, T2)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r)); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerableWithEntity<T1, T2> : QueryEnumerableBase<QueryEnumerableWithEntity<T1, T2>>, IEnumerable<(T1, T2, Entity)>
    {
        internal QueryEnumerableWithEntity(SystemState s, List<ComponentType>[] l, List<int> c, EntityQueryOptions o) : base(s, l, c, o) { }
        public IEnumerator<(T1, T2, Entity)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r), r.Entity); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerable<T1, T2, T3> : QueryEnumerableBase<QueryEnumerable<T1, T2, T3>>, IEnumerable<(T1, T2, T3)>
    {
        internal QueryEnumerable() : base((QItem<T1>.Type, QItem<T1>.Present), (QItem<T2>.Type, QItem<T2>.Present), (QItem<T3>.Type, QItem<T3>.Present)) { }
        public QueryEnumerableWithEntity<T1, T2, T3> WithEntityAccess() => new QueryEnumerableWithEntity<T1, T2, T3>(m_State, Lists, m_Change, m_Options);
        public IEnumerator<(T1, T2, T3)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r), QItem<T3>.Get(M, r)); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerableWithEntity<T1, T2, T3> : QueryEnumerableBase<QueryEnumerableWithEntity<T1, T2, T3>>, IEnumerable<(T1, T2, T3, Entity)>
    {
        internal QueryEnumerableWithEntity(SystemState s, List<ComponentType>[] l, List<int> c, EntityQueryOptions o) : base(s, l, c, o) { }
        public IEnumerator<(T1, T2, T3, Entity)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r), QItem<T3>.Get(M, r), r.Entity); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    /// <summary>
    /// This stub stops at five type arguments and offers WithEntityAccess only up to three. Unity's
    /// SystemAPI.Query takes more type arguments and supports WithEntityAccess at every arity.
    /// </summary>
    public sealed class QueryEnumerable<T1, T2, T3, T4> : QueryEnumerableBase<QueryEnumerable<T1, T2, T3, T4>>, IEnumerable<(T1, T2, T3, T4)>
    {
        internal QueryEnumerable() : base((QItem<T1>.Type, QItem<T1>.Present), (QItem<T2>.Type, QItem<T2>.Present), (QItem<T3>.Type, QItem<T3>.Present), (QItem<T4>.Type, QItem<T4>.Present)) { }
        public IEnumerator<(T1, T2, T3, T4)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r), QItem<T3>.Get(M, r), QItem<T4>.Get(M, r)); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public sealed class QueryEnumerable<T1, T2, T3, T4, T5> : QueryEnumerableBase<QueryEnumerable<T1, T2, T3, T4, T5>>, IEnumerable<(T1, T2, T3, T4, T5)>
    {
        internal QueryEnumerable() : base((QItem<T1>.Type, QItem<T1>.Present), (QItem<T2>.Type, QItem<T2>.Present), (QItem<T3>.Type, QItem<T3>.Present), (QItem<T4>.Type, QItem<T4>.Present), (QItem<T5>.Type, QItem<T5>.Present)) { }
        public IEnumerator<(T1, T2, T3, T4, T5)> GetEnumerator() { foreach (var r in Records()) yield return (QItem<T1>.Get(M, r), QItem<T2>.Get(M, r), QItem<T3>.Get(M, r), QItem<T4>.Get(M, r), QItem<T5>.Get(M, r)); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public static partial class SystemAPI
    {
        static SystemState S => SystemState.Current ?? throw new InvalidOperationException("SystemAPI can only be used while a system is updating.");
        static EntityManager M => S.EntityManager;
        static EntityQuery Single<T>() => new EntityQuery(M, new EntityQueryDesc { All = new[] { ComponentType.ReadOnly<T>() }, Options = EntityQueryOptions.IncludeSystems }, S);
        public static QueryEnumerable<T1> Query<T1>() => new QueryEnumerable<T1>();
        public static QueryEnumerable<T1, T2> Query<T1, T2>() => new QueryEnumerable<T1, T2>();
        public static QueryEnumerable<T1, T2, T3> Query<T1, T2, T3>() => new QueryEnumerable<T1, T2, T3>();
        public static QueryEnumerable<T1, T2, T3, T4> Query<T1, T2, T3, T4>() => new QueryEnumerable<T1, T2, T3, T4>();
        public static QueryEnumerable<T1, T2, T3, T4, T5> Query<T1, T2, T3, T4, T5>() => new QueryEnumerable<T1, T2, T3, T4, T5>();
        public static EntityQueryBuilder QueryBuilder() => new EntityQueryBuilder(S);
        public static T GetSingleton<T>() where T : struct => Single<T>().GetSingleton<T>();
        public static RefRW<T> GetSingletonRW<T>() where T : struct, IComponentData => Single<T>().GetSingletonRW<T>();
        public static bool HasSingleton<T>() => Single<T>().HasSingleton<T>();
        public static bool Exists(Entity e) => M.Exists(e);
        public static bool HasComponent<T>(Entity e) => M.HasComponent<T>(e);
        public static T GetComponent<T>(Entity e) where T : struct, IComponentData => M.GetComponentDataAny<T>(e);
        public static RefRW<T> GetComponentRW<T>(Entity e) where T : struct, IComponentData { var s = M.SlotOrThrow<T>(e); s.Version = M.WriteVersion; return new RefRW<T>(s); }
        public static void SetComponent<T>(Entity e, T value) where T : struct, IComponentData => M.SetComponentDataAny(e, value);
        public static bool IsComponentEnabled<T>(Entity e) where T : struct, IEnableableComponent => M.IsComponentEnabled<T>(e);
        public static void SetComponentEnabled<T>(Entity e, bool value) where T : struct, IEnableableComponent => M.SetComponentEnabled<T>(e, value);
    }
}
