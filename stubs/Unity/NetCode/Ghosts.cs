// Stand-in for Unity.NetCode ghost replication: registration, snapshot send (server) and receive/apply (client), prediction switching.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Transforms;
using UnityEngine;

namespace Unity.NetCode
{
    internal sealed partial class NetCodeWorld
    {
        internal sealed class GhostLayout
        {
            internal SerializerInfo[] Comps;
            internal int[] Offsets, MaskOffsets;
            internal int Size, MaxComponentSize;
            internal bool HasTransform, HasOwner;
        }

        sealed class ServerGhost { internal GhostInstance Instance; internal byte Kind; internal ulong Key; internal GhostLayout Layout; }
        sealed class ClientGhost { internal GhostMode Mode; internal bool IsNew; internal Entity Entity; internal GhostLayout Layout; internal byte[] Baseline; internal SpawnedGhost Key; }
        struct Update { internal ClientGhost Ghost; internal byte[] Data; internal LocalTransform Transform; internal int Owner; internal bool[] Enabled; }

        List<SerializerInfo> m_Serializers;
        readonly Dictionary<ulong, (Entity Prefab, GhostLayout Layout)> m_Prefabs = new();
        readonly HashSet<Entity> m_SeenPrefabs = new(), m_KnownPrespawn = new();
        readonly Dictionary<ulong, Entity> m_Prespawned = new();
        readonly Dictionary<int, ClientGhost> m_ClientGhosts = new();
        readonly Dictionary<SpawnedGhost, Entity> m_GhostMap = new();
        readonly Dictionary<Entity, ServerGhost> m_ServerGhosts = new();
        readonly Dictionary<int, Dictionary<int, byte[]>> m_Baselines = new();

        GhostLayout Layout(Entity e)
        {
            var comps = m_Serializers.Where(s => s.Ops.Has(EM, e)).ToArray();
            int bits = comps.Sum(c => c.State.ChangeMaskBits);
            var layout = new GhostLayout { Comps = comps, Offsets = new int[comps.Length], MaskOffsets = new int[comps.Length] };
            int off = ((bits + 31) / 32 * 4 + 7) & ~7, maskBit = 0;
            for (int i = 0; i < comps.Length; i++)
            {
                layout.Offsets[i] = off;
                layout.MaskOffsets[i] = maskBit;
                off += (comps[i].State.SnapshotSize + 7) & ~7;
                maskBit += comps[i].State.ChangeMaskBits;
                layout.MaxComponentSize = Math.Max(layout.MaxComponentSize, comps[i].State.ComponentSize);
            }
            layout.Size = Math.Max(off, 8);
            layout.HasTransform = EM.HasComponent<LocalTransform>(e);
            layout.HasOwner = EM.HasComponent<GhostOwner>(e);
            return layout;
        }

        void SetPredicted(Entity e, bool predicted)
        {
            if (predicted && !EM.HasComponent<PredictedGhost>(e)) EM.AddComponentData(e, new PredictedGhost());
            if (!predicted && EM.HasComponent<PredictedGhost>(e)) EM.RemoveComponent<PredictedGhost>(e);
            if (EM.HasComponent<Simulate>(e)) EM.SetComponentEnabled<Simulate>(e, predicted);
        }

        internal void UpdateGhosts(ref SystemState state)
        {
            m_Serializers ??= SerializerInfo.Collect(ref state);
            RegisterGhosts();
            if (IsServer) return;
            ApplySwitchingQueues();
            ApplySnapshots();
            UpdateClientTime();
        }

        internal void RegisterGhosts()
        {
            if (m_Serializers == null) return;
            var em = EM;
            foreach (var e in Entities(true, typeof(GhostConfig)))
            {
                var cfg = em.GetComponentData<GhostConfig>(e);
                if (em.HasComponent<Prefab>(e))
                {
                    if (!m_SeenPrefabs.Add(e)) continue;
                    cfg.PrespawnKey = 0;
                    em.SetComponentData(e, cfg);
                    foreach (var ops in Inputs) ops.AddBuffer(em, e);
                    m_Prefabs[cfg.TypeHash] = (e, Layout(e));
                    continue;
                }
                if (em.HasComponent<GhostInstance>(e)) continue;
                if (IsServer)
                {
                    foreach (var ops in Inputs) ops.AddBuffer(em, e);
                    bool prespawn = cfg.PrespawnKey != 0;
                    var instance = new GhostInstance { ghostId = m_NextGhostId++, ghostType = (int)cfg.TypeHash, spawnTick = prespawn ? NetworkTick.Invalid : ServerTick };
                    em.AddComponentData(e, instance);
                    var layout = !prespawn && m_Prefabs.TryGetValue(cfg.TypeHash, out var p) ? p.Layout : Layout(e);
                    m_ServerGhosts[e] = new ServerGhost { Instance = instance, Kind = (byte)(prespawn ? 1 : 0), Key = prespawn ? cfg.PrespawnKey : cfg.TypeHash, Layout = layout };
                }
                else if (cfg.PrespawnKey != 0 && m_KnownPrespawn.Add(e))
                {
                    m_Prespawned[cfg.PrespawnKey] = e;
                    foreach (var ops in Inputs) ops.AddBuffer(em, e);
                    SetPredicted(e, cfg.Mode == GhostMode.Predicted);
                }
            }
        }

        void ApplySwitchingQueues()
        {
            if (!EM.Exists(QueuesEntity)) return;
            var queues = EM.GetComponentData<GhostPredictionSwitchingQueues>(QueuesEntity);
            while (queues.ConvertToPredictedQueue.TryDequeue(out var entry))
                if (EM.Exists(entry.TargetEntity) && EM.HasComponent<GhostInstance>(entry.TargetEntity) && !EM.HasComponent<PredictedGhost>(entry.TargetEntity))
                {
                    // Switching takes effect at once and TransitionDurationSeconds is ignored in
                    // this stub; Unity blends the transform over that duration.
                    SetPredicted(entry.TargetEntity, true);
                    EM.SetComponentData(entry.TargetEntity, new PredictedGhost { AppliedTick = LatestSnapshotTick, PredictionStartTick = LatestSnapshotTick });
                }
            while (queues.ConvertToInterpolatedQueue.TryDequeue(out var entry))
                if (EM.Exists(entry.TargetEntity) && EM.HasComponent<GhostInstance>(entry.TargetEntity))
                    SetPredicted(entry.TargetEntity, false);
        }

        // ---- server -----------------------------------------------------------------------------

        internal unsafe void SendSnapshots()
        {
            if (!IsServer || !ServerTick.IsValid || m_Serializers == null) return;
            RegisterGhosts();
            var em = EM;
            foreach (var dead in m_ServerGhosts.Keys.Where(e => !em.Exists(e) || !em.HasComponent<GhostInstance>(e)).ToList()) m_ServerGhosts.Remove(dead);
            var targets = Driver.Connections.Where(c => !c.Closed && c.State == ConnectionState.State.Connected && em.Exists(c.Entity) && em.HasComponent<NetworkStreamInGame>(c.Entity)).ToList();
            if (targets.Count == 0) return;

            var ghosts = m_ServerGhosts.OrderBy(g => g.Value.Instance.ghostId).ToList();
            var state = new GhostSerializerState { GhostFromEntity = new GhostInstanceLookup { Map = ghosts.ToDictionary(g => g.Key, g => g.Value.Instance) } };
            var snapshots = new byte[ghosts.Count][];
            var enabled = new bool[ghosts.Count][];
            int capacity = 64;
            // Every registered ghost is serialized on each send, in ghost id order, for every
            // in-game connection, with no relevancy, importance or packet-size budget; Unity's
            // ghost send system prioritizes ghosts and spreads them over packets.
            for (int g = 0; g < ghosts.Count; g++)
            {
                var (e, ghost) = (ghosts[g].Key, ghosts[g].Value);
                var layout = ghost.Layout;
                var buf = snapshots[g] = new byte[layout.Size];
                var comp = new byte[Math.Max(1, layout.MaxComponentSize)];
                enabled[g] = new bool[layout.Comps.Length];
                capacity += 96 + layout.Size * 2;
                fixed (byte* b = buf) fixed (byte* c = comp)
                    for (int i = 0; i < layout.Comps.Length; i++)
                    {
                        var s = layout.Comps[i];
                        if (!s.Ops.Has(em, e)) continue;
                        Array.Clear(comp);
                        s.Ops.Read(em, e, c);
                        s.State.CopyToSnapshot.Delegate((IntPtr)(&state), (IntPtr)b, layout.Offsets[i], layout.Size, (IntPtr)c, s.State.ComponentSize, 1);
                        enabled[g][i] = s.Ops.IsEnabled(em, e);
                    }
            }

            var model = StreamCompressionModel.Default;
            foreach (var conn in targets)
            {
                if (!m_Baselines.TryGetValue(conn.Id, out var baselines)) m_Baselines[conn.Id] = baselines = new Dictionary<int, byte[]>();
                var writer = new DataStreamWriter(capacity, Allocator.Temp);
                writer.WriteByte((byte)MsgType.Snapshot);
                writer.WriteUInt(ServerTick.SerializedData);
                writer.WriteInt(ghosts.Count);
                var present = new HashSet<int>();
                for (int g = 0; g < ghosts.Count; g++)
                {
                    var (e, ghost) = (ghosts[g].Key, ghosts[g].Value);
                    var layout = ghost.Layout;
                    int id = ghost.Instance.ghostId;
                    present.Add(id);
                    writer.WriteInt(id);
                    writer.WriteUInt(ghost.Instance.spawnTick.SerializedData);
                    writer.WriteByte(ghost.Kind);
                    writer.WriteUInt((uint)ghost.Key);
                    writer.WriteUInt((uint)(ghost.Key >> 32));
                    // The transform travels as eight raw floats outside the component serializers,
                    // not through quantized ghost fields as in Unity.
                    if (layout.HasTransform)
                    {
                        var t = em.HasComponent<LocalTransform>(e) ? em.GetComponentData<LocalTransform>(e) : LocalTransform.Identity;
                        writer.WriteFloat(t.Position.x); writer.WriteFloat(t.Position.y); writer.WriteFloat(t.Position.z);
                        writer.WriteFloat(t.Rotation.value.x); writer.WriteFloat(t.Rotation.value.y); writer.WriteFloat(t.Rotation.value.z); writer.WriteFloat(t.Rotation.value.w);
                        writer.WriteFloat(t.Scale);
                    }
                    if (layout.HasOwner) writer.WriteInt(em.HasComponent<GhostOwner>(e) ? em.GetComponentData<GhostOwner>(e).NetworkId : 0);
                    for (int i = 0; i < layout.Comps.Length; i++)
                        if (layout.Comps[i].State.SerializesEnabledBit != 0) writer.WriteRawBits(enabled[g][i] ? 1u : 0u, 1);
                    if (!baselines.TryGetValue(id, out var baseline) || baseline.Length != layout.Size) baseline = new byte[layout.Size];
                    var current = (byte[])snapshots[g].Clone();
                    fixed (byte* b = current) fixed (byte* bl = baseline)
                    {
                        var basePtr = (IntPtr)bl;
                        for (int i = 0; i < layout.Comps.Length; i++)
                            layout.Comps[i].State.PostSerialize.Delegate((IntPtr)b, layout.Offsets[i], layout.Size, layout.MaskOffsets[i], 1, (IntPtr)(&basePtr), ref writer, ref model, IntPtr.Zero);
                    }
                    // The baseline for the next delta moves to this snapshot as soon as it is
                    // written, without waiting for the client to acknowledge it, whereas Unity
                    // deltas against snapshots the client has acknowledged.
                    baselines[id] = current;
                }
                foreach (var gone in baselines.Keys.Where(k => !present.Contains(k)).ToList()) baselines.Remove(gone);
                if (writer.HasFailedWrites) { Debug.LogError("Snapshot did not fit its buffer."); continue; }
                Driver.Send(conn, writer.AsNativeArray().ToArray(), writer.Length);
            }
        }

        // ---- client -----------------------------------------------------------------------------

        unsafe void ApplySnapshots()
        {
            if (ReceivedSnapshots.Count == 0) return;
            var em = EM;
            var model = StreamCompressionModel.Default;
            // Updates are keyed by ghost id, so when several snapshots arrive in one frame only
            // the last data for each ghost reaches its entity; Unity keeps a snapshot history per
            // ghost and interpolates between its entries.
            var updates = new Dictionary<int, Update>();
            foreach (var msg in ReceivedSnapshots)
            {
                using var bytes = new NativeArray<byte>(msg, Allocator.Temp);
                var reader = new DataStreamReader(bytes);
                reader.ReadByte();
                var tick = new NetworkTick { SerializedData = reader.ReadUInt() };
                int count = reader.ReadInt();
                var present = new HashSet<int>();
                bool ok = true;
                for (int g = 0; g < count && ok; g++)
                {
                    int id = reader.ReadInt();
                    var spawnTick = new NetworkTick { SerializedData = reader.ReadUInt() };
                    byte kind = reader.ReadByte();
                    ulong key = reader.ReadUInt() | (ulong)reader.ReadUInt() << 32;
                    if (!m_ClientGhosts.TryGetValue(id, out var ghost) || !em.Exists(ghost.Entity))
                    {
                        // Ghosts spawn here on the first snapshot that names them; Unity holds new
                        // interpolated ghosts in a queue until the interpolation tick reaches
                        // their spawn tick.
                        ghost = Spawn(id, spawnTick, kind, key);
                        if (ghost == null) { ok = false; break; }
                    }
                    var layout = ghost.Layout;
                    var update = new Update { Ghost = ghost, Enabled = new bool[layout.Comps.Length] };
                    if (layout.HasTransform)
                    {
                        var p = new float3(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
                        var r = new quaternion(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
                        update.Transform = new LocalTransform { Position = p, Rotation = r, Scale = reader.ReadFloat() };
                    }
                    if (layout.HasOwner) update.Owner = reader.ReadInt();
                    if (ghost.IsNew && ghost.Mode == GhostMode.OwnerPredicted) SetPredicted(ghost.Entity, update.Owner != 0 && update.Owner == LocalNetworkId);
                    ghost.IsNew = false;
                    for (int i = 0; i < layout.Comps.Length; i++)
                        if (layout.Comps[i].State.SerializesEnabledBit != 0) update.Enabled[i] = reader.ReadRawBits(1) != 0;
                    var data = new byte[layout.Size];
                    fixed (byte* b = data) fixed (byte* bl = ghost.Baseline)
                        for (int i = 0; i < layout.Comps.Length; i++)
                        {
                            var s = layout.Comps[i].State;
                            GhostComponentSerializer.ReadChangeMask(ref reader, (IntPtr)b, layout.MaskOffsets[i], s.ChangeMaskBits);
                            s.Deserialize.Delegate((IntPtr)(b + layout.Offsets[i]), (IntPtr)(bl + layout.Offsets[i]), ref reader, ref model, (IntPtr)b, layout.MaskOffsets[i]);
                        }
                    if (reader.HasFailedReads) { ok = false; break; }
                    ghost.Baseline = data;
                    update.Data = data;
                    updates[id] = update;
                    present.Add(id);
                }
                if (!ok) { Debug.LogError($"Snapshot {tick} could not be read; it is skipped."); continue; }
                foreach (var gone in m_ClientGhosts.Where(kv => !present.Contains(kv.Key)).ToList())
                {
                    if (em.Exists(gone.Value.Entity)) em.DestroyEntity(gone.Value.Entity);
                    m_ClientGhosts.Remove(gone.Key);
                    m_GhostMap.Remove(gone.Value.Key);
                    updates.Remove(gone.Key);
                }
                LatestSnapshotTick = tick;
            }
            ReceivedSnapshots.Clear();

            var state = new GhostDeserializerState { GhostMap = m_GhostMap, SnapshotTick = LatestSnapshotTick };
            foreach (var update in updates.Values)
            {
                var e = update.Ghost.Entity;
                if (!em.Exists(e)) continue;
                var layout = update.Ghost.Layout;
                var comp = new byte[Math.Max(1, layout.MaxComponentSize)];
                fixed (byte* b = update.Data) fixed (byte* c = comp)
                    for (int i = 0; i < layout.Comps.Length; i++)
                    {
                        var s = layout.Comps[i];
                        Array.Clear(comp);
                        if (s.Ops.Has(em, e)) s.Ops.Read(em, e, c);
                        s.State.CopyFromSnapshot.Delegate((IntPtr)(&state), (IntPtr)b, layout.Offsets[i], layout.Size, (IntPtr)c, s.State.ComponentSize, 1);
                        s.Ops.Write(em, e, c);
                        if (s.State.SerializesEnabledBit != 0) s.Ops.SetEnabled(em, e, update.Enabled[i]);
                    }
                if (layout.HasTransform && em.HasComponent<LocalTransform>(e)) em.SetComponentData(e, update.Transform);
                if (layout.HasOwner && em.HasComponent<GhostOwner>(e))
                {
                    em.SetComponentData(e, new GhostOwner { NetworkId = update.Owner });
                    if (em.HasComponent<GhostOwnerIsLocal>(e)) em.SetComponentEnabled<GhostOwnerIsLocal>(e, update.Owner != 0 && update.Owner == LocalNetworkId);
                }
                if (em.HasComponent<PredictedGhost>(e))
                {
                    var predicted = em.GetComponentData<PredictedGhost>(e);
                    predicted.AppliedTick = LatestSnapshotTick;
                    em.SetComponentData(e, predicted);
                }
            }
        }

        ClientGhost Spawn(int id, NetworkTick spawnTick, byte kind, ulong key)
        {
            var em = EM;
            Entity e;
            GhostLayout layout;
            if (kind == 1)
            {
                if (!m_Prespawned.TryGetValue(key, out e) || !em.Exists(e)) { Debug.LogError($"Pre-spawned ghost {id} has no match in this world."); return null; }
                layout = Layout(e);
            }
            else
            {
                if (!m_Prefabs.TryGetValue(key, out var prefab)) { Debug.LogError($"Ghost {id} has no matching prefab in this world."); return null; }
                e = em.Instantiate(prefab.Prefab);
                layout = prefab.Layout;
            }
            var instance = new GhostInstance { ghostId = id, ghostType = (int)key, spawnTick = spawnTick };
            if (em.HasComponent<GhostInstance>(e)) em.SetComponentData(e, instance); else em.AddComponentData(e, instance);
            var cfg = em.GetComponentData<GhostConfig>(e);
            var ghost = new ClientGhost { Entity = e, Layout = layout, Baseline = new byte[layout.Size], Key = new SpawnedGhost { ghostId = id, spawnTick = spawnTick } };
            m_ClientGhosts[id] = ghost;
            m_GhostMap[ghost.Key] = e;
            ghost.Mode = cfg.Mode;
            ghost.IsNew = true;
            SetPredicted(e, cfg.Mode == GhostMode.Predicted);
            return ghost;
        }
    }
}
