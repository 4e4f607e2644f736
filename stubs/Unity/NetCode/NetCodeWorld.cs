// Stand-in for Unity.NetCode's per-world runtime: connections, RPCs, ghost snapshots, time and inputs of a client or server world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Networking.Transport;
using Unity.Transforms;
using UnityEngine;

namespace Unity.NetCode
{
    internal sealed partial class NetCodeWorld
    {
        static readonly Dictionary<World, NetCodeWorld> s_Worlds = new Dictionary<World, NetCodeWorld>();
        internal static NetCodeWorld Of(World world) { lock (s_Worlds) return world != null && s_Worlds.TryGetValue(world, out var n) ? n : null; }

        internal readonly World World;
        internal readonly bool IsServer;
        internal readonly NetDriver Driver;
        internal EntityManager EM => World.EntityManager;
        internal Entity DriverEntity, TimeEntity = Entity.Null, QueuesEntity = Entity.Null;
        internal NetworkTick ServerTick, LatestSnapshotTick;
        internal readonly List<InputOps> Inputs;
        internal int LocalNetworkId;
        int m_NextNetworkId = 1, m_NextGhostId = 1;

        internal struct Command { internal ulong TypeHash; internal int GhostId; internal NetworkTick Tick; internal byte[] Data; internal Entity Connection; internal int NetworkId; }
        internal readonly List<Command> ReceivedCommands = new List<Command>();
        internal readonly List<byte[]> ReceivedSnapshots = new List<byte[]>();

        NetCodeWorld(World world)
        {
            World = world;
            IsServer = world.IsServer();
            Driver = new NetDriver(IsServer);
            Inputs = InputOps.Create();
        }

        internal static void Setup(World world)
        {
            var net = new NetCodeWorld(world);
            lock (s_Worlds) s_Worlds[world] = net;
            var em = world.EntityManager;
            net.DriverEntity = em.CreateEntity(typeof(NetworkStreamDriver));
            em.SetComponentData(net.DriverEntity, new NetworkStreamDriver { DriverId = net.Driver.Id });
            var rate = new ClientServerTickRate();
            rate.ResolveDefaults();
            em.SetComponentData(em.CreateEntity(typeof(ClientServerTickRate)), rate);
            if (!net.IsServer)
            {
                net.QueuesEntity = em.CreateEntity(typeof(GhostPredictionSwitchingQueues));
                em.SetComponentData(net.QueuesEntity, new GhostPredictionSwitchingQueues
                {
                    ConvertToPredictedQueue = new NativeQueue<ConvertPredictionEntry>(Allocator.Persistent),
                    ConvertToInterpolatedQueue = new NativeQueue<ConvertPredictionEntry>(Allocator.Persistent),
                });
                var map = new NativeParallelHashMap<NetworkTick, NetworkTick>(256, Allocator.Persistent);
                em.SetComponentData(em.CreateEntity(typeof(UniqueInputTickMap)), new UniqueInputTickMap { Value = map });
            }
        }

        internal void Dispose()
        {
            Driver.Dispose();
            lock (s_Worlds) s_Worlds.Remove(World);
        }

        internal static ulong Fnv(string text)
        {
            ulong h = 14695981039346656037UL;
            foreach (var c in text) { h ^= c; h *= 1099511628211UL; }
            return h;
        }
        static readonly Dictionary<Type, ulong> s_Hashes = new Dictionary<Type, ulong>();
        internal static ulong TypeHash(Type t) { lock (s_Hashes) { if (!s_Hashes.TryGetValue(t, out var h)) s_Hashes[t] = h = Fnv(t.FullName); return h; } }

        static Type[] s_AllTypes;
        internal static Type[] AllTypes()
        {
            if (s_AllTypes != null) return s_AllTypes;
            var self = typeof(NetCodeWorld).Assembly;
            var list = new List<Type>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != self && !a.GetReferencedAssemblies().Any(r => r.Name == self.GetName().Name)) continue;
                try { list.AddRange(a.GetTypes()); }
                catch (ReflectionTypeLoadException e) { list.AddRange(e.Types.Where(t => t != null)); }
            }
            return s_AllTypes = list.ToArray();
        }

        // ---- connections -------------------------------------------------------------------

        internal NetDriver.Conn ServerConnection => IsServer ? null : Driver.Connections.FirstOrDefault(c => !c.Closed);
        internal bool InGame => !IsServer && ServerConnection is { } c && c.State == ConnectionState.State.Connected && EM.Exists(c.Entity) && EM.HasComponent<NetworkStreamInGame>(c.Entity);

        void Event(NetDriver.Conn c, ConnectionState.State state, NetworkStreamDisconnectReason reason)
            => Driver.PendingEvents.Add(new NetCodeConnectionEvent { Id = new NetworkId { Value = c.NetworkId }, ConnectionEntity = c.Entity, State = state, DisconnectReason = reason });

        static byte[] Msg(MsgType type, params int[] ints)
        {
            var b = new byte[1 + ints.Length * 4];
            b[0] = (byte)type;
            for (int i = 0; i < ints.Length; i++) BitConverter.TryWriteBytes(new Span<byte>(b, 1 + i * 4, 4), ints[i]);
            return b;
        }

        void SetState(NetDriver.Conn c, ConnectionState.State state, NetworkStreamDisconnectReason reason = default)
        {
            c.State = state;
            if (EM.Exists(c.Entity) && EM.HasComponent<ConnectionState>(c.Entity))
                EM.SetComponentData(c.Entity, new ConnectionState { CurrentState = state, DisconnectReason = reason });
        }

        internal void Disconnect(NetDriver.Conn c, NetworkStreamDisconnectReason reason, bool notifyPeer)
        {
            if (c.Closed && c.State == ConnectionState.State.Disconnected) return;
            if (notifyPeer) Driver.Send(c, new[] { (byte)MsgType.Disconnect, (byte)reason });
            Driver.Close(c);
            bool wasConnected = c.State == ConnectionState.State.Connected;
            if (wasConnected || !IsServer) Event(c, ConnectionState.State.Disconnected, reason);
            SetState(c, ConnectionState.State.Disconnected, reason);
            if (IsServer)
            {
                if (EM.Exists(c.Entity)) EM.DestroyEntity(c.Entity);
                m_Baselines.Remove(c.Id);
                Driver.Connections.Remove(c);
            }
        }

        internal void Receive()
        {
            var em = EM;
            Driver.EventsForTick = Driver.PendingEvents;
            Driver.PendingEvents = new List<NetCodeConnectionEvent>();
            ReceivedCommands.Clear();
            // The server tick advances by exactly one on each Receive call, however much time has
            // passed, whereas Netcode for Entities steps the server at the fixed simulation rate
            // from ClientServerTickRate, so a frame there can run zero or several ticks.
            if (IsServer) { ServerTick = ServerTick.IsValid ? Next(ServerTick) : new NetworkTick(1); UpdateTime(ServerTick, ServerTick); }
            HandleRequests();

            if (IsServer)
                foreach (var c in Driver.Accept())
                {
                    c.NetworkId = m_NextNetworkId++;
                    c.Entity = em.CreateEntity(typeof(NetworkStreamConnection), typeof(NetworkId), typeof(ConnectionState));
                    em.SetComponentData(c.Entity, new NetworkStreamConnection { ConnectionId = c.Id, DriverId = Driver.Id });
                    em.SetComponentData(c.Entity, new NetworkId { Value = c.NetworkId });
                    em.AddBuffer<LinkedEntityGroup>(c.Entity).Add(new LinkedEntityGroup { Value = c.Entity });
                    SetState(c, ConnectionState.State.Handshake);
                }

            foreach (var c in Driver.Connections.ToArray())
            {
                if (c.Closed) continue;
                if (c.State == ConnectionState.State.Connecting)
                {
                    if (!c.ConnectTask.IsCompleted) continue;
                    if (c.ConnectTask.IsFaulted || c.ConnectTask.IsCanceled || !c.Socket.Connected)
                    {
                        Debug.LogWarning($"Connecting to {c.Remote} failed: {c.ConnectTask.Exception?.GetBaseException().Message}");
                        Disconnect(c, NetworkStreamDisconnectReason.MaxConnectionAttempts, false);
                        continue;
                    }
                    SetState(c, ConnectionState.State.Handshake);
                    Driver.Send(c, Msg(MsgType.Handshake));
                }
                bool open = Driver.Poll(c);
                while (c.Incoming.Count > 0 && !c.Closed) Handle(c, c.Incoming.Dequeue());
                if (!open && !c.Closed) Disconnect(c, NetworkStreamDisconnectReason.ClosedByRemote, false);
                if (IsServer && !c.Closed && c.State == ConnectionState.State.Approval && em.Exists(c.Entity) && em.HasComponent<ConnectionApproved>(c.Entity))
                    Approve(c);
            }
        }

        void Approve(NetDriver.Conn c)
        {
            SetState(c, ConnectionState.State.Connected);
            Driver.Send(c, Msg(MsgType.Approved, c.NetworkId));
            Event(c, ConnectionState.State.Connected, default);
        }

        void Handle(NetDriver.Conn c, byte[] m)
        {
            var em = EM;
            switch ((MsgType)m[0])
            {
                case MsgType.Handshake when IsServer && c.State == ConnectionState.State.Handshake:
                    bool approval = em.GetComponentData<NetworkStreamDriver>(DriverEntity).RequireConnectionApproval;
                    Driver.Send(c, Msg(MsgType.HandshakeAck, approval ? 1 : 0, c.NetworkId));
                    if (approval) SetState(c, ConnectionState.State.Approval); else Approve(c);
                    break;
                case MsgType.HandshakeAck when !IsServer:
                    if (BitConverter.ToInt32(m, 1) != 0) SetState(c, ConnectionState.State.Approval);
                    break;
                case MsgType.Approved when !IsServer:
                    c.NetworkId = LocalNetworkId = BitConverter.ToInt32(m, 1);
                    if (!em.HasComponent<NetworkId>(c.Entity)) em.AddComponent<NetworkId>(c.Entity);
                    em.SetComponentData(c.Entity, new NetworkId { Value = c.NetworkId });
                    SetState(c, ConnectionState.State.Connected);
                    Event(c, ConnectionState.State.Connected, default);
                    break;
                case MsgType.Disconnect:
                    Disconnect(c, (NetworkStreamDisconnectReason)m[1], false);
                    break;
                case MsgType.Rpc:
                    ReceiveRpc(c, m);
                    break;
                case MsgType.Command when IsServer && c.State == ConnectionState.State.Connected:
                    ReceivedCommands.Add(new Command
                    {
                        TypeHash = BitConverter.ToUInt64(m, 1), GhostId = BitConverter.ToInt32(m, 9), Tick = new NetworkTick { SerializedData = BitConverter.ToUInt32(m, 13) },
                        Data = m.AsSpan(17).ToArray(), Connection = c.Entity, NetworkId = c.NetworkId,
                    });
                    break;
                case MsgType.Snapshot when !IsServer:
                    ReceivedSnapshots.Add(m);
                    break;
            }
        }

        void HandleRequests()
        {
            var em = EM;
            foreach (var e in Entities(typeof(NetworkStreamRequestListen)))
            {
                var request = em.GetComponentData<NetworkStreamRequestListen>(e);
                em.RemoveComponent<NetworkStreamRequestListen>(e);
                var error = IsServer ? Driver.Listen(request.Endpoint) : "only a server world can listen";
                if (error != null) Debug.LogWarning($"Listening on {request.Endpoint} failed: {error}");
                if (!em.HasComponent<NetworkStreamRequestListenResult>(e)) em.AddComponent<NetworkStreamRequestListenResult>(e);
                em.SetComponentData(e, new NetworkStreamRequestListenResult { Endpoint = request.Endpoint, RequestState = error == null ? NetworkStreamRequestListenResult.State.Completed : NetworkStreamRequestListenResult.State.Failed });
            }
            foreach (var e in Entities(typeof(NetworkStreamRequestConnect)))
            {
                var request = em.GetComponentData<NetworkStreamRequestConnect>(e);
                em.RemoveComponent<NetworkStreamRequestConnect>(e);
                if (!em.HasComponent<ConnectionState>(e)) em.AddComponent<ConnectionState>(e);
                if (IsServer) { SetStateOn(e, ConnectionState.State.Disconnected, NetworkStreamDisconnectReason.ConnectionClose); continue; }
                var c = Driver.Connect(request.Endpoint, e);
                em.AddComponent<NetworkStreamConnection>(e);
                em.SetComponentData(e, new NetworkStreamConnection { ConnectionId = c.Id, DriverId = Driver.Id });
                SetState(c, ConnectionState.State.Connecting);
            }
            foreach (var e in Entities(typeof(NetworkStreamRequestDisconnect)))
            {
                var reason = em.GetComponentData<NetworkStreamRequestDisconnect>(e).Reason;
                em.RemoveComponent<NetworkStreamRequestDisconnect>(e);
                var c = em.HasComponent<NetworkStreamConnection>(e) ? Driver.Find(em.GetComponentData<NetworkStreamConnection>(e).ConnectionId) : null;
                if (c != null) Disconnect(c, reason, true);
            }
        }

        void SetStateOn(Entity e, ConnectionState.State state, NetworkStreamDisconnectReason reason)
            => EM.SetComponentData(e, new ConnectionState { CurrentState = state, DisconnectReason = reason });

        // ---- queries --------------------------------------------------------------------------

        readonly Dictionary<string, EntityQuery> m_Queries = new Dictionary<string, EntityQuery>();
        internal Entity[] Entities(params Type[] types) => Entities(false, types);
        internal Entity[] Entities(bool includePrefabs, params Type[] types)
        {
            var key = (includePrefabs ? "P" : "") + string.Join(",", types.Select(t => t.FullName));
            if (!m_Queries.TryGetValue(key, out var q))
            {
                var desc = new EntityQueryDesc { All = types.Select(t => ComponentType.ReadOnly(t)).ToArray(), Options = includePrefabs ? EntityQueryOptions.IncludePrefab | EntityQueryOptions.IgnoreComponentEnabledState : EntityQueryOptions.IgnoreComponentEnabledState };
                m_Queries[key] = q = EM.CreateEntityQuery(desc);
            }
            using var arr = q.ToEntityArray(Allocator.Temp);
            return arr.ToArray();
        }

        // ---- RPCs -------------------------------------------------------------------------------

        static List<Type> s_RpcTypes;
        static Dictionary<ulong, Type> s_RpcByHash;
        static void InitRpcs()
        {
            if (s_RpcTypes != null) return;
            s_RpcTypes = AllTypes().Where(t => t.IsValueType && !t.IsGenericTypeDefinition && typeof(IRpcCommand).IsAssignableFrom(t)).ToList();
            s_RpcByHash = s_RpcTypes.ToDictionary(TypeHash);
        }

        internal unsafe void SendRpcs()
        {
            InitRpcs();
            var em = EM;
            foreach (var type in s_RpcTypes)
            {
                var ops = CompOps.For(type);
                foreach (var e in Entities(type, typeof(SendRpcCommandRequest)))
                {
                    var target = em.GetComponentData<SendRpcCommandRequest>(e).TargetConnection;
                    var targets = Driver.Connections.Where(c => !c.Closed && (target == Entity.Null || c.Entity == target)).ToList();
                    if (!IsServer && targets.Any(c => c.State is ConnectionState.State.Connecting or ConnectionState.State.Handshake)) continue;
                    var msg = new byte[9 + ops.Size];
                    msg[0] = (byte)MsgType.Rpc;
                    BitConverter.TryWriteBytes(new Span<byte>(msg, 1, 8), TypeHash(type));
                    var data = new byte[Math.Max(1, ops.Size)];
                    fixed (byte* p = data) ops.Read(em, e, p);
                    Array.Copy(data, 0, msg, 9, ops.Size);
                    foreach (var c in targets)
                        if (c.State is ConnectionState.State.Connected or ConnectionState.State.Approval) // the receiver enforces the approval rule
                            Driver.Send(c, msg);
                    em.DestroyEntity(e);
                }
            }
        }

        unsafe void ReceiveRpc(NetDriver.Conn c, byte[] m)
        {
            InitRpcs();
            if (!s_RpcByHash.TryGetValue(BitConverter.ToUInt64(m, 1), out var type))
            {
                Debug.LogWarning($"Unknown RPC received from {c.Remote}; connection closed.");
                Disconnect(c, NetworkStreamDisconnectReason.InvalidRpc, true);
                return;
            }
            if (IsServer && c.State != ConnectionState.State.Connected && !(c.State == ConnectionState.State.Approval && typeof(IApprovalRpcCommand).IsAssignableFrom(type)))
            {
                Debug.LogWarning($"RPC {type.Name} received from {c.Remote} before the connection was approved; connection rejected.");
                Disconnect(c, NetworkStreamDisconnectReason.InvalidRpc, true);
                return;
            }
            var ops = CompOps.For(type);
            var e = EM.CreateEntity(typeof(ReceiveRpcCommandRequest));
            EM.SetComponentData(e, new ReceiveRpcCommandRequest { SourceConnection = c.Entity });
            var data = new byte[Math.Max(ops.Size, 1)];
            Array.Copy(m, 9, data, 0, Math.Min(ops.Size, m.Length - 9));
            fixed (byte* p = data) ops.Write(EM, e, p);
        }

        internal void Send()
        {
            HandleRequests();
            SendRpcs();
            SendSnapshots();
        }

        // ---- commands -----------------------------------------------------------------------------

        internal void SendCommand(ulong typeHash, int ghostId, NetworkTick tick, ref DataStreamWriter writer)
        {
            var c = ServerConnection;
            if (c == null || c.State != ConnectionState.State.Connected) return;
            var payload = writer.AsNativeArray();
            var msg = new byte[17 + writer.Length];
            msg[0] = (byte)MsgType.Command;
            BitConverter.TryWriteBytes(new Span<byte>(msg, 1, 8), typeHash);
            BitConverter.TryWriteBytes(new Span<byte>(msg, 9, 4), ghostId);
            BitConverter.TryWriteBytes(new Span<byte>(msg, 13, 4), tick.SerializedData);
            for (int i = 0; i < writer.Length; i++) msg[17 + i] = payload[i];
            Driver.Send(c, msg);
        }

        // ---- time -------------------------------------------------------------------------------------

        static NetworkTick Next(NetworkTick t) { t.Increment(); return t; }

        void UpdateTime(NetworkTick serverTick, NetworkTick interpolationTick)
        {
            if (!serverTick.IsValid) return;
            if (TimeEntity == Entity.Null || !EM.Exists(TimeEntity)) TimeEntity = EM.CreateEntity(typeof(NetworkTime));
            // Both tick fractions are fixed at 1, the batch size at 1 and
            // IsFirstTimeFullyPredictingTick at true; in Netcode for Entities the client's
            // fractions can be partial, and that flag is false when a tick is predicted again
            // after a rollback.
            EM.SetComponentData(TimeEntity, new NetworkTime
            {
                ServerTick = serverTick, ServerTickFraction = 1f, InterpolationTick = interpolationTick, InterpolationTickFraction = 1f,
                InputTargetTick = serverTick, SimulationStepBatchSize = 1, IsFirstTimeFullyPredictingTick = true,
            });
        }

        internal void UpdateClientTime()
        {
            if (!LatestSnapshotTick.IsValid) return;
            // The client aims its server tick two ticks past the newest snapshot and interpolates
            // one tick behind it (snapshot 100 gives a target of 102 and an interpolation tick of
            // 99, and a gap of more than 8 jumps straight to the target); Netcode for Entities
            // derives both from round-trip and interpolation-delay estimates instead.
            var desired = LatestSnapshotTick; desired.Add(2);
            if (!ServerTick.IsValid || Math.Abs(desired.TicksSince(ServerTick)) > 8) ServerTick = desired;
            else if (desired.TicksSince(ServerTick) >= 0) { ServerTick.Increment(); if (desired.TicksSince(ServerTick) > 2) ServerTick.Increment(); }
            var interpolation = LatestSnapshotTick; interpolation.Decrement();
            UpdateTime(ServerTick, interpolation);
        }

        // ---- inputs -------------------------------------------------------------------------------------

        internal void CopyInputs()
        {
            foreach (var e in Entities(typeof(UniqueInputTickMap))) EM.GetComponentData<UniqueInputTickMap>(e).Value.Clear();
            if (TimeEntity == Entity.Null) return;
            var tick = EM.GetComponentData<NetworkTime>(TimeEntity).InputTargetTick;
            foreach (var e in Entities(typeof(GhostOwnerIsLocal), typeof(GhostInstance)))
            {
                if (!EM.IsComponentEnabled<GhostOwnerIsLocal>(e)) continue;
                foreach (var ops in Inputs) ops.CopyToBuffer(EM, e, tick);
            }
        }

        internal void ApplyInputs()
        {
            if (TimeEntity == Entity.Null) return;
            var tick = EM.GetComponentData<NetworkTime>(TimeEntity).ServerTick;
            foreach (var e in Entities(typeof(GhostInstance)))
            {
                if (!IsServer && !(EM.HasComponent<GhostOwnerIsLocal>(e) && EM.IsComponentEnabled<GhostOwnerIsLocal>(e))) continue;
                foreach (var ops in Inputs) ops.ApplyFromBuffer(EM, e, tick);
            }
        }
    }
}
