// Stand-in for Unity.NetCode: the component data, ticks, attributes and enums the game reads and writes.
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Entities;
using Unity.Networking.Transport;

namespace Unity.NetCode
{
    public partial struct NetworkTick : IEquatable<NetworkTick>
    {
        public uint SerializedData;
        public NetworkTick(uint tickIndex) { SerializedData = tickIndex + 1 == 0 ? 1 : tickIndex + 1; }
        public static NetworkTick Invalid => default;
        public bool IsValid => SerializedData != 0;
        public uint TickIndexForValidTick => SerializedData - 1;
        public int TicksSince(NetworkTick older) => (int)(SerializedData - older.SerializedData);
        public bool IsNewerThan(NetworkTick old) => TicksSince(old) > 0;
        public void Increment() { SerializedData++; if (SerializedData == 0) SerializedData = 1; }
        public void Decrement() { SerializedData--; if (SerializedData == 0) SerializedData = uint.MaxValue; }
        public void Add(uint count) { for (uint i = 0; i < count; i++) Increment(); }
        public bool Equals(NetworkTick other) => SerializedData == other.SerializedData;
        public override bool Equals(object obj) => obj is NetworkTick t && Equals(t);
        public override int GetHashCode() => (int)SerializedData;
        public static bool operator ==(NetworkTick a, NetworkTick b) => a.SerializedData == b.SerializedData;
        public static bool operator !=(NetworkTick a, NetworkTick b) => a.SerializedData != b.SerializedData;
        public override string ToString() => IsValid ? TickIndexForValidTick.ToString() : "Invalid";
    }

    public struct InputEvent
    {
        public uint Count;
        public bool IsSet => Count > 0;
        public static InputEvent Instance => new InputEvent { Count = 1 };
        public override string ToString() => Count.ToString();
    }

    public interface IRpcCommand : IComponentData { }
    public interface IApprovalRpcCommand : IRpcCommand { }
    public interface IInputComponentData : IComponentData { }
    public interface ICommandData : IBufferElementData { NetworkTick Tick { get; set; } }

    public partial struct InputBufferData<T> : ICommandData where T : unmanaged, IInputComponentData
    {
        public NetworkTick Tick { get; set; }
        public T InternalInput;
    }

    public struct UniqueInputTickMap : IComponentData
    {
        public NativeParallelHashMap<NetworkTick, NetworkTick> Value;
    }

    public enum NetworkStreamDisconnectReason : byte
    {
        ConnectionClose, Timeout, MaxConnectionAttempts, ClosedByRemote, BadProtocolVersion, InvalidRpc, AuthenticationFailure, ProtocolError, ApprovalFailure
    }

    public struct NetworkId : IComponentData { public int Value; public override string ToString() => $"NetworkId[{Value}]"; }
    public struct NetworkStreamConnection : IComponentData
    {
        internal int ConnectionId;
        internal int DriverId;
        public override string ToString() => $"Connection[{ConnectionId}]";
    }
    public struct NetworkStreamInGame : IComponentData { }
    public struct ConnectionApproved : IComponentData { }
    public struct NetworkStreamRequestDisconnect : IComponentData { public NetworkStreamDisconnectReason Reason; }
    public struct NetworkStreamRequestConnect : IComponentData { public NetworkEndpoint Endpoint; }
    public struct NetworkStreamRequestListen : IComponentData { public NetworkEndpoint Endpoint; }
    public struct NetworkStreamRequestListenResult : IComponentData
    {
        public enum State { Pending, Completed, Failed }
        public State RequestState;
        public NetworkEndpoint Endpoint;
    }

    public struct ConnectionState : IComponentData
    {
        public enum State { Unknown, Disconnected, Connecting, Handshake, Approval, Connected }
        public State CurrentState;
        public NetworkStreamDisconnectReason DisconnectReason;
        public override string ToString() => CurrentState == State.Disconnected ? $"{CurrentState} ({DisconnectReason})" : CurrentState.ToString();
    }

    public struct NetCodeConnectionEvent
    {
        public NetworkId Id;
        public Entity ConnectionEntity;
        public ConnectionState.State State;
        public NetworkStreamDisconnectReason DisconnectReason;
        public override string ToString() => $"{Id} {State} {DisconnectReason}";
    }

    public partial struct NetworkStreamDriver : IComponentData
    {
        public bool RequireConnectionApproval;
        internal int DriverId;
        public NetworkEndpoint GetRemoteEndPoint(NetworkStreamConnection connection) => NetDriver.Get(DriverId)?.RemoteEndPoint(connection.ConnectionId) ?? default;
        /// <summary>
        /// In this stub the events come back as a managed read-only list, which is empty when no
        /// driver is registered under DriverId, while Unity exposes them as a read-only NativeArray
        /// view.
        /// </summary>
        public IReadOnlyList<NetCodeConnectionEvent> ConnectionEventsForTick => (IReadOnlyList<NetCodeConnectionEvent>)NetDriver.Get(DriverId)?.EventsForTick ?? Array.Empty<NetCodeConnectionEvent>();
    }

    public struct SendRpcCommandRequest : IComponentData { public Entity TargetConnection; }
    public struct ReceiveRpcCommandRequest : IComponentData { public Entity SourceConnection; public bool IsConsumed; }

    public struct GhostOwner : IComponentData { public int NetworkId; }
    public struct GhostOwnerIsLocal : IComponentData, IEnableableComponent { }
    public struct GhostInstance : IComponentData { public int ghostId; public int ghostType; public NetworkTick spawnTick; }
    public struct PredictedGhost : IComponentData { public NetworkTick AppliedTick; public NetworkTick PredictionStartTick; }
    public struct GhostPredictionSwitchingQueues : IComponentData
    {
        public NativeQueue<ConvertPredictionEntry> ConvertToPredictedQueue;
        public NativeQueue<ConvertPredictionEntry> ConvertToInterpolatedQueue;
    }
    public struct ConvertPredictionEntry { public Entity TargetEntity; public float TransitionDurationSeconds; }

    public struct NetworkTime : IComponentData
    {
        public NetworkTick ServerTick;
        public float ServerTickFraction;
        public NetworkTick InterpolationTick;
        public float InterpolationTickFraction;
        public NetworkTick InputTargetTick;
        public bool IsPartialTick => ServerTickFraction < 1f;
        public int SimulationStepBatchSize;
        public bool IsFirstTimeFullyPredictingTick;
        public bool IsInPredictionLoop;
    }

    public struct ClientServerTickRate : IComponentData
    {
        public int SimulationTickRate;
        public int NetworkTickRate;
        public int MaxSimulationStepsPerFrame;
        public int ClampPartialTicksThreshold;
        public float SimulationFixedTimeStep => 1f / SimulationTickRate;
        /// <summary>
        /// Only these four fields exist and get defaults in this stub; Unity's ClientServerTickRate
        /// has further settings, such as a simulation step batch size, that its ResolveDefaults
        /// also fills.
        /// </summary>
        public void ResolveDefaults()
        {
            if (SimulationTickRate <= 0) SimulationTickRate = 60;
            if (NetworkTickRate <= 0) NetworkTickRate = SimulationTickRate;
            if (MaxSimulationStepsPerFrame <= 0) MaxSimulationStepsPerFrame = 1;
            if (ClampPartialTicksThreshold <= 0) ClampPartialTicksThreshold = 5;
        }
    }

    public enum GhostPrefabType { None = 0, InterpolatedClient = 1, PredictedClient = 2, Client = 3, Server = 4, AllPredicted = 6, All = 7 }
    [Flags] public enum GhostSendType { DontSend = 0, OnlyInterpolatedClients = 1, OnlyPredictedClients = 2, AllClients = 3 }
    [Flags] public enum SendToOwnerType { None = 0, SendToOwner = 1, SendToNonOwner = 2, All = 3 }
    public enum SmoothingAction { Clamp = 0, Interpolate = 1, InterpolateAndExtrapolate = 3 }
    public enum GhostMode { Interpolated, Predicted, OwnerPredicted }

    /// <summary>
    /// Only quantization, composite, smoothing and maximum smoothing distance are declared here;
    /// Unity's attribute also has SendData and SubType, so code that sets those does not compile
    /// against this stub.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GhostFieldAttribute : Attribute
    {
        public int Quantization { get; set; } = -1;
        public bool Composite { get; set; }
        public SmoothingAction Smoothing { get; set; }
        public float MaxSmoothingDistance { get; set; }
    }
    [AttributeUsage(AttributeTargets.Struct)] public sealed class GhostEnabledBitAttribute : Attribute { }
}
