// Stand-in for Unity.NetCode internals: per-type access to component data and inputs by reflection over the public EntityManager API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode.LowLevel.Unsafe;

namespace Unity.NetCode
{
    internal abstract unsafe class CompOps
    {
        internal Type Type;
        internal int Size;
        internal bool IsTag;
        internal bool Enableable;
        internal ComponentType ComponentType;
        internal abstract bool Has(EntityManager em, Entity e);
        internal abstract void Read(EntityManager em, Entity e, byte* dst);
        internal abstract void Write(EntityManager em, Entity e, byte* src);
        internal abstract void Remove(EntityManager em, Entity e);
        internal bool IsEnabled(EntityManager em, Entity e) => !Enableable || em.IsComponentEnabled(e, ComponentType);
        internal void SetEnabled(EntityManager em, Entity e, bool value) { if (Enableable) em.SetComponentEnabled(e, ComponentType, value); }

        static readonly Dictionary<Type, CompOps> s_Cache = new Dictionary<Type, CompOps>();
        internal static CompOps For(Type t)
        {
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(t, out var ops))
                {
                    ops = (CompOps)Activator.CreateInstance(typeof(CompOps<>).MakeGenericType(t));
                    ops.Type = t;
                    ops.IsTag = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length == 0;
                    ops.Size = ops.IsTag ? 0 : (int)typeof(System.Runtime.CompilerServices.Unsafe).GetMethod("SizeOf").MakeGenericMethod(t).Invoke(null, null);
                    ops.Enableable = typeof(IEnableableComponent).IsAssignableFrom(t);
                    ops.ComponentType = ComponentType.ReadWrite(t);
                    s_Cache[t] = ops;
                }
                return ops;
            }
        }
    }

    internal sealed unsafe class CompOps<T> : CompOps where T : unmanaged, IComponentData
    {
        internal override bool Has(EntityManager em, Entity e) => em.HasComponent<T>(e);
        internal override void Read(EntityManager em, Entity e, byte* dst) { if (!IsTag) *(T*)dst = em.GetComponentData<T>(e); }
        internal override void Write(EntityManager em, Entity e, byte* src)
        {
            if (!em.HasComponent<T>(e)) em.AddComponent<T>(e);
            if (!IsTag) em.SetComponentData(e, *(T*)src);
        }
        internal override void Remove(EntityManager em, Entity e) { if (em.HasComponent<T>(e)) em.RemoveComponent<T>(e); }
    }

    internal abstract class InputOps
    {
        internal abstract void AddBuffer(EntityManager em, Entity e);
        internal abstract void CopyToBuffer(EntityManager em, Entity e, NetworkTick tick);
        internal abstract void ApplyFromBuffer(EntityManager em, Entity e, NetworkTick tick);
        internal abstract Type InputType { get; }

        static List<Type[]> s_Types;
        internal static List<InputOps> Create()
        {
            if (s_Types == null)
            {
                s_Types = new List<Type[]>();
                foreach (var t in NetCodeWorld.AllTypes())
                {
                    if (!t.IsValueType || t.IsGenericTypeDefinition) continue;
                    foreach (var i in t.GetInterfaces())
                        if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IInputEventHelper<>))
                            s_Types.Add(new[] { i.GetGenericArguments()[0], t });
                }
            }
            return s_Types.Select(p => (InputOps)Activator.CreateInstance(typeof(InputOps<,>).MakeGenericType(p))).ToList();
        }
    }

    internal sealed class InputOps<T, THelper> : InputOps where T : unmanaged, IInputComponentData where THelper : struct, IInputEventHelper<T>
    {
        readonly Dictionary<Entity, T> m_LastApplied = new Dictionary<Entity, T>();
        internal override Type InputType => typeof(T);

        internal override void AddBuffer(EntityManager em, Entity e)
        {
            if (em.HasComponent<T>(e) && !em.HasBuffer<InputBufferData<T>>(e)) em.AddBuffer<InputBufferData<T>>(e);
        }

        internal override void CopyToBuffer(EntityManager em, Entity e, NetworkTick tick)
        {
            if (!em.HasComponent<T>(e) || !em.HasBuffer<InputBufferData<T>>(e)) return;
            var input = em.GetComponentData<T>(e);
            var buffer = em.GetBuffer<InputBufferData<T>>(e);
            var before = tick; before.Decrement();
            if (CommandBuffers.TryGetAt(buffer, before, out var last)) default(THelper).IncrementEvents(ref input, in last.InternalInput);
            CommandBuffers.Store(buffer, new InputBufferData<T> { Tick = tick, InternalInput = input });
        }

        internal override void ApplyFromBuffer(EntityManager em, Entity e, NetworkTick tick)
        {
            if (!em.HasComponent<T>(e) || !em.HasBuffer<InputBufferData<T>>(e)) return;
            var buffer = em.GetBuffer<InputBufferData<T>>(e);
            if (!CommandBuffers.TryGetAt(buffer, tick, out var data)) return;
            var input = data.InternalInput;
            m_LastApplied.TryGetValue(e, out var last);
            default(THelper).DecrementEvents(ref input, in last);
            m_LastApplied[e] = data.InternalInput;
            em.SetComponentData(e, input);
        }
    }

    internal sealed class SerializerInfo
    {
        internal GhostComponentSerializer.State State;
        internal CompOps Ops;
        internal string Name;

        delegate GhostComponentSerializer.State GetStateFn(ref SystemState state);
        static List<GetStateFn> s_GetState;

        internal static List<SerializerInfo> Collect(ref SystemState systemState)
        {
            if (s_GetState == null)
            {
                s_GetState = new List<GetStateFn>();
                foreach (var t in NetCodeWorld.AllTypes())
                {
                    if (!t.IsValueType || !typeof(IGhostSerializer).IsAssignableFrom(t)) continue;
                    var m = t.GetMethod("GetState", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(SystemState).MakeByRefType() }, null);
                    if (m != null && m.ReturnType == typeof(GhostComponentSerializer.State))
                        s_GetState.Add((GetStateFn)Delegate.CreateDelegate(typeof(GetStateFn), m));
                }
            }
            var list = new List<SerializerInfo>();
            foreach (var fn in s_GetState)
            {
                var s = fn(ref systemState);
                if (!s.CopyToSnapshot.IsCreated) continue;
                var type = s.ComponentType.GetManagedType();
                list.Add(new SerializerInfo { State = s, Ops = CompOps.For(type), Name = type.FullName });
            }
            list.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return list;
        }
    }
}
