using Unity.Burst;
using Unity.Burst.Intrinsics;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.NetCode;
namespace Assembly_CSharp_Generated_Game_Modules_Player_Components
{
    /// <summary>
    /// Keeps the NextColor event count cumulative across ticks so a press is counted once even when
    /// ticks are resent or repeated. Only NextColor is an event; the other fields are held state.
    /// </summary>
    internal struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputEventHelper : IInputEventHelper<Game.Modules.Player.Components.PlayerInput>
    {
        /// <summary>
        /// Undoes IncrementEvents by subtracting the earlier count. Count is a uint, so if
        /// prevInput's count exceeds input's it wraps rather than going negative.
        /// </summary>
        public void DecrementEvents(ref Game.Modules.Player.Components.PlayerInput input, in Game.Modules.Player.Components.PlayerInput prevInput)
        {
            input.NextColor.Count -= prevInput.NextColor.Count;
        }
        /// <summary>
        /// Adds the previous count to this tick's count; e.g. last total 5 plus one new press gives
        /// 6.
        /// </summary>
        public void IncrementEvents(ref Game.Modules.Player.Components.PlayerInput input, in Game.Modules.Player.Components.PlayerInput lastInput)
        {
            input.NextColor.Count += lastInput.NextColor.Count;
        }
        void IInputEventHelper<Game.Modules.Player.Components.PlayerInput>.DecrementEvents(ref Game.Modules.Player.Components.PlayerInput inputData, in Game.Modules.Player.Components.PlayerInput prevInputData) => DecrementEvents(ref inputData, in prevInputData);
        void IInputEventHelper<Game.Modules.Player.Components.PlayerInput>.IncrementEvents(ref Game.Modules.Player.Components.PlayerInput inputData, in Game.Modules.Player.Components.PlayerInput lastInputData) => IncrementEvents(ref inputData, in lastInputData);
    }
    internal struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSerializer : ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>
    {
        /// <summary>
        /// Full form with no baseline: two 4-byte floats, eight 1-byte flags and a 4-byte uint, 28
        /// bytes in all. Field order here is the wire format and must match Deserialize.
        /// </summary>
        public void Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data)
        {
            writer.WriteFloat(data.InternalInput.LookDelta.x);
            writer.WriteFloat(data.InternalInput.LookDelta.y);
            writer.WriteByte((byte)(data.InternalInput.MoveForward?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveBackward?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveLeft?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveRight?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveUp?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveDown?1:0));
            writer.WriteByte((byte)(data.InternalInput.MoveFast?1:0));
            writer.WriteByte((byte)(data.InternalInput.Paint?1:0));
            // NextColor.Count is sent as a running total rather than a per-tick flag, so a colour
            // press survives a dropped packet; the receiver sees the total rise.
            writer.WriteUInt(data.InternalInput.NextColor.Count);

        }
        /// <summary>
        /// Any nonzero byte reads as true, so only 0 means false.
        /// </summary>
        public void Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data)
        {
            data.InternalInput.LookDelta.x = reader.ReadFloat();
            data.InternalInput.LookDelta.y = reader.ReadFloat();
            data.InternalInput.MoveForward = reader.ReadByte()!=0;
            data.InternalInput.MoveBackward = reader.ReadByte()!=0;
            data.InternalInput.MoveLeft = reader.ReadByte()!=0;
            data.InternalInput.MoveRight = reader.ReadByte()!=0;
            data.InternalInput.MoveUp = reader.ReadByte()!=0;
            data.InternalInput.MoveDown = reader.ReadByte()!=0;
            data.InternalInput.MoveFast = reader.ReadByte()!=0;
            data.InternalInput.Paint = reader.ReadByte()!=0;
            data.InternalInput.NextColor.Count = reader.ReadUInt();

        }
        /// <summary>
        /// Delta form: floats and NextColor.Count are packed against the baseline, so both ends
        /// must hold the same baseline or the decoded values drift. Each bool takes one raw bit
        /// instead of a byte.
        /// </summary>
        public void Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline, StreamCompressionModel compressionModel)
        {
            writer.WritePackedFloatDelta(data.InternalInput.LookDelta.x, baseline.InternalInput.LookDelta.x, compressionModel);
            writer.WritePackedFloatDelta(data.InternalInput.LookDelta.y, baseline.InternalInput.LookDelta.y, compressionModel);
            writer.WriteRawBits((uint)(data.InternalInput.MoveForward?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveBackward?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveLeft?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveRight?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveUp?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveDown?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.MoveFast?1:0), 1);
            writer.WriteRawBits((uint)(data.InternalInput.Paint?1:0), 1);
            writer.WritePackedUIntDelta(data.InternalInput.NextColor.Count, baseline.InternalInput.NextColor.Count, compressionModel);

        }
        /// <summary>
        /// Must read fields in exactly the order and bit widths Serialize wrote them; any mismatch
        /// shifts every later field and corrupts the rest of the command.
        /// </summary>
        public void Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline, StreamCompressionModel compressionModel)
        {
            data.InternalInput.LookDelta.x = reader.ReadPackedFloatDelta(baseline.InternalInput.LookDelta.x, compressionModel);
            data.InternalInput.LookDelta.y = reader.ReadPackedFloatDelta(baseline.InternalInput.LookDelta.y, compressionModel);
            data.InternalInput.MoveForward = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveBackward = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveLeft = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveRight = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveUp = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveDown = reader.ReadRawBits(1)!=0;
            data.InternalInput.MoveFast = reader.ReadRawBits(1)!=0;
            data.InternalInput.Paint = reader.ReadRawBits(1)!=0;
            data.InternalInput.NextColor.Count = reader.ReadPackedUIntDelta(baseline.InternalInput.NextColor.Count, compressionModel);

        }
        /// <summary>
        /// Every field ORs into bit 0, so the mask is only ever 0 (unchanged) or 1 (something
        /// changed); it cannot tell which field differs. A field added to PlayerInput must also be
        /// added here or its changes go unseen.
        /// </summary>
        public uint CalculateChangeMask(in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> snapshot, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline)
        {
            uint changeMask = (uint)0;
                // Float compare is exact: any tiny look change counts, and NaN never equals
                // itself, so a NaN LookDelta always reads as changed.
                changeMask |= (snapshot.InternalInput.LookDelta.x != baseline.InternalInput.LookDelta.x) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.LookDelta.y != baseline.InternalInput.LookDelta.y) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveForward != baseline.InternalInput.MoveForward) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveBackward != baseline.InternalInput.MoveBackward) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveLeft != baseline.InternalInput.MoveLeft) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveRight != baseline.InternalInput.MoveRight) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveUp != baseline.InternalInput.MoveUp) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveDown != baseline.InternalInput.MoveDown) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.MoveFast != baseline.InternalInput.MoveFast) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.Paint != baseline.InternalInput.Paint) ? 1u : 0u;
                changeMask |= (snapshot.InternalInput.NextColor.Count != baseline.InternalInput.NextColor.Count) ? 1u : 0u;
            return changeMask;
        }
        /// <summary>
        /// Name used when this input type is logged or displayed.
        /// </summary>
        public FixedString64Bytes ToFixedString() => "Game.Modules.Player.Components.PlayerInput";

        void ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data) => Serialize(ref writer, in state, in data);
        void ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data) => Deserialize(ref reader, in state, ref data);
        void ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline, StreamCompressionModel compressionModel) => Serialize(ref writer, in state, in data, in baseline, compressionModel);
        void ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> data, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline, StreamCompressionModel compressionModel) => Deserialize(ref reader, in state, ref data, in baseline, compressionModel);
        uint ICommandDataSerializer <Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.CalculateChangeMask(in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> snapshot, in Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput> baseline) => CalculateChangeMask(in snapshot, in baseline);
    }
    /// <summary>
    /// Runs in CommandSendSystemGroup to pack this entity's input buffer each tick and send it.
    /// </summary>
    [UpdateInGroup(typeof(CommandSendSystemGroup))]
    [BurstCompile]
    internal struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSendCommandSystem : ISystem
    {

        CommandSendSystem<Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSerializer, Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>> m_CommandSend;
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            m_CommandSend.OnCreate(ref state);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Skips scheduling when the shared send helper reports nothing needs sending this
            // frame.
            if (!m_CommandSend.ShouldRunCommandJob(ref state))
                return;
            var dataJob = new SendJob{ data = m_CommandSend.InitJobData(ref state)};
            // Chains onto state.Dependency so the send job waits for earlier writers of the input
            // buffer.
            state.Dependency = dataJob.Schedule(m_CommandSend.Query, state.Dependency);
        }

        [BurstCompile]
        internal struct SendJob : IJobChunk
        {
            public CommandSendSystem<Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSerializer, Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.SendJobData data;

            /// <summary>
            /// The enabled mask is ignored; every entity in the chunk is handed to the shared send
            /// logic.
            /// </summary>
            public void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask)
            {
                data.Execute(chunk, unfilteredChunkIndex);
            }

            void IJobChunk.Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask) => Execute(in chunk, unfilteredChunkIndex, useEnabledMask, in chunkEnabledMask);
        }
    }
    /// <summary>
    /// Runs in CommandReceiveSystemGroup to unpack incoming input into each entity's buffer.
    /// </summary>
    [UpdateInGroup(typeof(CommandReceiveSystemGroup))]
    [BurstCompile]
    internal struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataReceiveCommandSystem : ISystem
    {

        CommandReceiveSystem<Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSerializer, Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>> m_CommandRecv;
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            m_CommandRecv.OnCreate(ref state);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Unlike sending, there is no early-out check; the job is scheduled on every update.
            var dataJob = new ReceiveJob{ data = m_CommandRecv.InitJobData(ref state)};
            state.Dependency = dataJob.Schedule(m_CommandRecv.Query, state.Dependency);
        }

        [BurstCompile]
        internal struct ReceiveJob : IJobChunk
        {
            public CommandReceiveSystem<Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataSerializer, Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>.ReceiveJobData data;

            public void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask)
            {
                data.Execute(chunk, unfilteredChunkIndex);
            }

            void IJobChunk.Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask) => Execute(in chunk, unfilteredChunkIndex, useEnabledMask, in chunkEnabledMask);
        }
    }
    [UpdateInGroup(typeof(CompareCommandSystemGroup))]
    [BurstCompile]
    internal partial struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataCompareCommandSystem : ISystem
    {
        EntityQuery m_Query;
        EntityQuery m_TickMapQuery;
        BufferTypeHandle<Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>> m_Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataHandle;
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // Two queries share one builder: Reset clears the first requirement before the
            // tick-map query is built, so the second query does not also demand the input buffer.
            var builder = new EntityQueryBuilder(Allocator.Temp)
                .WithAllRW<Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>();
            m_Query = state.GetEntityQuery(builder);
            builder.Reset();
            builder.WithAllRW<UniqueInputTickMap>();
            m_TickMapQuery = state.GetEntityQuery(builder);

            // Read-only handle: the compare step only reads inputs and writes to the tick map.
            m_Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataHandle = state.GetBufferTypeHandle<Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>>(true);
            // The system runs only when some entity has this input buffer and the
            // UniqueInputTickMap singleton exists; GetSingletonRW in OnUpdate relies on that.
            state.RequireForUpdate(m_Query);
            state.RequireForUpdate<UniqueInputTickMap>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // The handle must be refreshed each update before use, since chunk layouts can change
            // between frames.
            m_Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataHandle.Update(ref state);
            var dataJob = new CompareJob()
            {
                inputTypeHandle = m_Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerInputPlayerInputInputBufferDataHandle,
                map = m_TickMapQuery.GetSingletonRW<UniqueInputTickMap>().ValueRW.Value.AsParallelWriter(),
            };
            // Scheduled in parallel across chunks, so the map is written through its
            // ParallelWriter.
            state.Dependency = dataJob.ScheduleParallel(m_Query, state.Dependency);
        }

        [BurstCompile]
        internal partial struct CompareJob : IJobChunk
        {
            [ReadOnly]
            public BufferTypeHandle<Unity.NetCode.InputBufferData<Game.Modules.Player.Components.PlayerInput>> inputTypeHandle;

            /// <summary>
            /// Records ticks keyed by NetworkTick. Parallel writers can add concurrently but cannot
            /// read, and adding a key that already exists does not replace it.
            /// </summary>
            public NativeParallelHashMap<NetworkTick, NetworkTick>.ParallelWriter map;

            void IJobChunk.Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask) => Execute(in chunk, unfilteredChunkIndex, useEnabledMask, in chunkEnabledMask);
        }
    }
}
