// Stand-in for Unity.NetCode command (input) streaming: the generic send/receive halves the generated input systems call.
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;

namespace Unity.NetCode
{
    public struct CommandSendSystem<TCommandDataSerializer, TCommandData>
        where TCommandDataSerializer : unmanaged, ICommandDataSerializer<TCommandData>
        where TCommandData : unmanaged, ICommandData
    {
        public EntityQuery Query;
        EntityTypeHandle m_EntityType;

        public void OnCreate(ref SystemState state)
        {
            Query = state.GetEntityQuery(ComponentType.ReadWrite<TCommandData>(), ComponentType.ReadOnly<GhostInstance>(), ComponentType.ReadOnly<GhostOwnerIsLocal>());
            m_EntityType = state.GetEntityTypeHandle();
            state.RequireForUpdate<NetworkTime>();
        }

        public bool ShouldRunCommandJob(ref SystemState state)
        {
            var net = NetCodeWorld.Of(state.World);
            return net != null && net.ServerConnection != null && net.InGame && net.EM.GetComponentData<NetworkTime>(net.TimeEntity).InputTargetTick.IsValid;
        }

        public SendJobData InitJobData(ref SystemState state)
        {
            m_EntityType.Update(ref state);
            var net = NetCodeWorld.Of(state.World);
            return new SendJobData { Net = net, EntityType = m_EntityType, Tick = net.EM.GetComponentData<NetworkTime>(net.TimeEntity).InputTargetTick };
        }

        public struct SendJobData
        {
            internal NetCodeWorld Net;
            internal EntityTypeHandle EntityType;
            internal NetworkTick Tick;

            public void Execute(ArchetypeChunk chunk, int orderIndex)
            {
                var em = Net.EM;
                var entities = chunk.GetNativeArray(EntityType);
                for (int i = 0; i < entities.Length; i++)
                {
                    var e = entities[i];
                    if (!em.IsComponentEnabled<GhostOwnerIsLocal>(e)) continue;
                    var buffer = em.GetBuffer<TCommandData>(e);
                    // Only the newest stored command at or before the input target tick is sent,
                    // as one message per ghost; Unity's send system also packs a few earlier ticks
                    // into each packet, so one lost packet does not lose that input.
                    if (!CommandBuffers.TryGetAt(buffer, Tick, out var data)) continue;
                    var writer = new DataStreamWriter(1024, Allocator.Temp);
                    default(TCommandDataSerializer).Serialize(ref writer, new RpcSerializerState { TargetConnection = Net.ServerConnection.Entity }, in data);
                    Net.SendCommand(NetCodeWorld.TypeHash(typeof(TCommandData)), em.GetComponentData<GhostInstance>(e).ghostId, data.Tick, ref writer);
                }
            }
        }
    }

    public struct CommandReceiveSystem<TCommandDataSerializer, TCommandData>
        where TCommandDataSerializer : unmanaged, ICommandDataSerializer<TCommandData>
        where TCommandData : unmanaged, ICommandData
    {
        public EntityQuery Query;
        EntityTypeHandle m_EntityType;

        public void OnCreate(ref SystemState state)
        {
            Query = state.GetEntityQuery(ComponentType.ReadWrite<TCommandData>(), ComponentType.ReadOnly<GhostInstance>(), ComponentType.ReadOnly<GhostOwner>());
            m_EntityType = state.GetEntityTypeHandle();
        }

        public ReceiveJobData InitJobData(ref SystemState state)
        {
            m_EntityType.Update(ref state);
            return new ReceiveJobData { Net = NetCodeWorld.Of(state.World), EntityType = m_EntityType };
        }

        public struct ReceiveJobData
        {
            internal NetCodeWorld Net;
            internal EntityTypeHandle EntityType;

            public void Execute(ArchetypeChunk chunk, int orderIndex)
            {
                if (Net == null) return;
                var em = Net.EM;
                ulong hash = NetCodeWorld.TypeHash(typeof(TCommandData));
                var entities = chunk.GetNativeArray(EntityType);
                for (int i = 0; i < entities.Length; i++)
                {
                    var e = entities[i];
                    int ghostId = em.GetComponentData<GhostInstance>(e).ghostId;
                    int owner = em.GetComponentData<GhostOwner>(e).NetworkId;
                    foreach (var cmd in Net.ReceivedCommands)
                    {
                        if (cmd.TypeHash != hash || cmd.GhostId != ghostId || cmd.NetworkId != owner) continue;
                        var bytes = new NativeArray<byte>(cmd.Data, Allocator.Temp);
                        var reader = new DataStreamReader(bytes);
                        TCommandData data = default;
                        default(TCommandDataSerializer).Deserialize(ref reader, new RpcDeserializerState { SourceConnection = cmd.Connection }, ref data);
                        data.Tick = cmd.Tick;
                        CommandBuffers.Store(em.GetBuffer<TCommandData>(e), data);
                        bytes.Dispose();
                    }
                }
            }
        }
    }

    internal static class CommandBuffers
    {
        internal const int Capacity = 64;

        internal static bool TryGetAt<T>(DynamicBuffer<T> buffer, NetworkTick tick, out T data) where T : unmanaged, ICommandData
        {
            data = default;
            bool found = false;
            for (int i = 0; i < buffer.Length; i++)
            {
                var d = buffer[i];
                if (!d.Tick.IsValid || d.Tick.IsNewerThan(tick)) continue;
                if (!found || d.Tick.IsNewerThan(data.Tick)) { data = d; found = true; }
            }
            return found;
        }

        internal static void Store<T>(DynamicBuffer<T> buffer, T data) where T : unmanaged, ICommandData
        {
            for (int i = 0; i < buffer.Length; i++)
                if (buffer[i].Tick == data.Tick) { buffer[i] = data; return; }
            if (buffer.Length >= Capacity)
            {
                int oldest = 0;
                for (int i = 1; i < buffer.Length; i++) if (buffer[oldest].Tick.IsNewerThan(buffer[i].Tick)) oldest = i;
                buffer.RemoveAt(oldest);
            }
            buffer.Add(data);
        }
    }
}
