// Stand-in for Unity.NetCode ghost/command serialization: the serializer interfaces and helpers the generated code calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Profiling;
using Unity.NetCode.LowLevel.Unsafe;

namespace Unity.NetCode
{
    public interface IGhostSerializer
    {
        int ChangeMaskSizeInBits { get; }
        void CopyToSnapshot(in GhostSerializerState serializerState, IntPtr snapshot, IntPtr component);
        void CopyFromSnapshot(in GhostDeserializerState serializerState, IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, IntPtr snapshotBefore, IntPtr snapshotAfter);
        void CalculateChangeMask(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset);
        void SerializeCombined(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel);
        void SerializeWithPredictedBaseline(IntPtr snapshot, IntPtr baseline0, IntPtr baseline1, IntPtr baseline2, ref GhostDeltaPredictor predictor, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel);
        void Serialize(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel);
        void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, IntPtr snapshot, IntPtr baseline);
    }

    public struct SpawnedGhost : IEquatable<SpawnedGhost>
    {
        public int ghostId;
        public NetworkTick spawnTick;
        public bool Equals(SpawnedGhost o) => ghostId == o.ghostId && spawnTick == o.spawnTick;
        public override bool Equals(object obj) => obj is SpawnedGhost g && Equals(g);
        public override int GetHashCode() => ghostId * 31 + (int)spawnTick.SerializedData;
    }

    public struct GhostInstanceLookup
    {
        internal Dictionary<Entity, GhostInstance> Map;
        public bool TryGetComponent(Entity entity, out GhostInstance ghost)
        {
            ghost = default;
            return Map != null && Map.TryGetValue(entity, out ghost);
        }
    }

    public struct GhostSerializerState
    {
        public GhostInstanceLookup GhostFromEntity;
    }

    public struct GhostDeserializerState
    {
        public Dictionary<SpawnedGhost, Entity> GhostMap;
        public NetworkTick SnapshotTick;
    }

    public struct GhostDeltaPredictor
    {
        readonly int m_Num, m_Den;
        public GhostDeltaPredictor(NetworkTick tick, NetworkTick baseline0, NetworkTick baseline1, NetworkTick baseline2)
        {
            m_Num = tick.TicksSince(baseline0);
            m_Den = baseline0.TicksSince(baseline1);
        }
        public int PredictInt(int baseline0, int baseline1, int baseline2)
        {
            if (m_Den <= 0 || m_Num <= 0) return baseline0;
            long delta = (long)(baseline0 - baseline1) * m_Num / m_Den;
            long v = baseline0 + delta;
            return v > int.MaxValue || v < int.MinValue ? baseline0 : (int)v;
        }
    }

    public struct PortableFunctionPointer<T> where T : Delegate
    {
        internal readonly T Delegate;
        public PortableFunctionPointer(T executeDelegate) { Delegate = executeDelegate; }
        public bool IsCreated => Delegate != null;
    }

    public struct RpcSerializerState { public Entity TargetConnection; }
    public struct RpcDeserializerState { public Entity SourceConnection; }

    public interface ICommandDataSerializer<T> where T : unmanaged, IBufferElementData
    {
        void Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in T data);
        void Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref T data);
        void Serialize(ref DataStreamWriter writer, in RpcSerializerState state, in T data, in T baseline, StreamCompressionModel compressionModel);
        void Deserialize(ref DataStreamReader reader, in RpcDeserializerState state, ref T data, in T baseline, StreamCompressionModel compressionModel);
        uint CalculateChangeMask(in T snapshot, in T baseline) => 1u;
    }

    public interface IInputEventHelper<T> where T : unmanaged, IInputComponentData
    {
        void DecrementEvents(ref T input, in T prevInput);
        void IncrementEvents(ref T input, in T lastInput);
    }

    public static unsafe class ComponentSerializationHelper<TComponent, TSnapshot, TSerializer>
        where TSerializer : IGhostSerializer
    {
        static IntPtr Baseline(IntPtr baselines, int i, int size)
        {
            var p = baselines == IntPtr.Zero ? IntPtr.Zero : ((IntPtr*)baselines)[i];
            return p != IntPtr.Zero ? p : GhostComponentSerializer.ZeroBuffer(size);
        }

        public static void CopyComponentsToSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count, TSerializer serializer)
        {
            ref var state = ref Unsafe.AsRef<GhostSerializerState>((void*)stateData);
            for (int i = 0; i < count; i++)
                serializer.CopyToSnapshot(in state, snapshotData + snapshotOffset + i * snapshotStride, componentData + i * componentStride);
        }

        public static void CopyComponentsFromSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count, TSerializer serializer)
        {
            ref var state = ref Unsafe.AsRef<GhostDeserializerState>((void*)stateData);
            for (int i = 0; i < count; i++)
            {
                var snapshot = snapshotData + snapshotOffset + i * snapshotStride;
                // The same snapshot is passed as both the before and after snapshot with factors
                // of zero, so nothing is interpolated; Netcode for Entities passes two snapshots
                // and a factor between them for interpolated ghosts.
                serializer.CopyFromSnapshot(in state, componentData + i * componentStride, 0f, 0f, snapshot, snapshot);
            }
        }

        public static void PostSerializeComponents(TSerializer serializer, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            int bits = serializer.ChangeMaskSizeInBits, size = Math.Max(1, Unsafe.SizeOf<TSnapshot>() + snapshotOffset);
            for (int i = 0; i < count; i++)
            {
                var entity = snapshotData + i * snapshotStride;
                var baseline = Baseline(baselines, i, size);
                serializer.CalculateChangeMask(entity + snapshotOffset, baseline + snapshotOffset, entity, maskOffsetInBits);
                if (entityStartBit != IntPtr.Zero) ((int*)entityStartBit)[i] = writer.LengthInBits;
                GhostComponentSerializer.WriteChangeMask(ref writer, entity, maskOffsetInBits, bits);
                serializer.Serialize(entity + snapshotOffset, baseline + snapshotOffset, entity, maskOffsetInBits, ref writer, in compressionModel);
            }
        }

        public static void SerializeComponents(TSerializer serializer, IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, IntPtr componentData, int count, IntPtr baselines, ref DataStreamWriter writer, in StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, Unsafe.SizeOf<TComponent>(), count, serializer);
            var model = compressionModel;
            PostSerializeComponents(serializer, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref model, entityStartBit);
        }
    }
}

namespace Unity.NetCode.LowLevel.Unsafe
{
    public static unsafe class GhostComponentSerializer
    {
        public delegate void PostSerializeDelegate(IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit);
        public delegate void SerializeDelegate(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, IntPtr componentData, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit);
        public delegate void CopyToFromSnapshotDelegate(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count);
        public delegate void RestoreFromBackupDelegate(IntPtr componentData, IntPtr backupData);
        public delegate void PredictDeltaDelegate(IntPtr snapshotData, IntPtr baseline1Data, IntPtr baseline2Data, ref GhostDeltaPredictor predictor);
        public delegate void DeserializeDelegate(IntPtr snapshotData, IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset);
        public delegate void ReportPredictionErrorsDelegate(IntPtr componentData, IntPtr backupData, IntPtr errorsList, int errorsCount);

        public struct State
        {
            public ulong GhostFieldsHash;
            public ComponentType ComponentType;
            public int ComponentSize;
            public int SnapshotSize;
            public int ChangeMaskBits;
            public GhostPrefabType PrefabType;
            public GhostSendType SendMask;
            public SendToOwnerType SendToOwner;
            public ulong VariantHash;
            public ulong VariantTypeFullNameHash;
            public int SerializationStrategyIndex;
            public byte SerializesEnabledBit;
            public ProfilerMarker ProfilerMarker;
            public int NumPredictionErrors;
            public FixedString512Bytes PredictionErrorNames;
            public PortableFunctionPointer<PostSerializeDelegate> PostSerialize;
            public PortableFunctionPointer<SerializeDelegate> Serialize;
            public PortableFunctionPointer<CopyToFromSnapshotDelegate> CopyToSnapshot;
            public PortableFunctionPointer<CopyToFromSnapshotDelegate> CopyFromSnapshot;
            public PortableFunctionPointer<RestoreFromBackupDelegate> RestoreFromBackup;
            public PortableFunctionPointer<PredictDeltaDelegate> PredictDelta;
            public PortableFunctionPointer<DeserializeDelegate> Deserialize;
            public PortableFunctionPointer<ReportPredictionErrorsDelegate> ReportPredictionErrors;
        }

        public static ref T TypeCast<T>(IntPtr value, int offset = 0) => ref System.Runtime.CompilerServices.Unsafe.AsRef<T>((byte*)value + offset);

        public static void CopyToChangeMask(IntPtr bitData, uint src, int offset, int bitCount)
        {
            var bits = (uint*)bitData;
            for (int i = 0; i < bitCount; i++)
            {
                int bit = offset + i;
                if ((src & (1u << i)) != 0) bits[bit >> 5] |= 1u << (bit & 31);
                else bits[bit >> 5] &= ~(1u << (bit & 31));
            }
        }

        public static uint CopyFromChangeMask(IntPtr bitData, int offset, int bitCount)
        {
            var bits = (uint*)bitData;
            uint result = 0;
            for (int i = 0; i < bitCount; i++)
            {
                int bit = offset + i;
                if ((bits[bit >> 5] & (1u << (bit & 31))) != 0) result |= 1u << i;
            }
            return result;
        }

        public static FloatList ConvertToUnsafeList(IntPtr floatData, int length) => new FloatList((float*)floatData, length);

        public readonly struct FloatList
        {
            readonly float* m_Ptr;
            public readonly int Length;
            public FloatList(float* ptr, int length) { m_Ptr = ptr; Length = length; }
            public float this[int index]
            {
                get => (uint)index < (uint)Length ? m_Ptr[index] : throw new IndexOutOfRangeException();
                set { if ((uint)index >= (uint)Length) throw new IndexOutOfRangeException(); m_Ptr[index] = value; }
            }
        }

        internal static void WriteChangeMask(ref DataStreamWriter writer, IntPtr maskData, int offset, int bitCount)
        {
            for (int i = 0; i < bitCount; i += 16)
            {
                int n = Math.Min(16, bitCount - i);
                writer.WriteRawBits(CopyFromChangeMask(maskData, offset + i, n), n);
            }
        }

        internal static void ReadChangeMask(ref DataStreamReader reader, IntPtr maskData, int offset, int bitCount)
        {
            for (int i = 0; i < bitCount; i += 16)
            {
                int n = Math.Min(16, bitCount - i);
                CopyToChangeMask(maskData, reader.ReadRawBits(n), offset + i, n);
            }
        }

        [ThreadStatic] static byte[] s_Zero;
        [ThreadStatic] static System.Runtime.InteropServices.GCHandle s_ZeroHandle;
        internal static IntPtr ZeroBuffer(int size)
        {
            if (s_Zero == null || s_Zero.Length < size)
            {
                if (s_Zero != null) s_ZeroHandle.Free();
                s_Zero = new byte[Math.Max(size, 1024)];
                s_ZeroHandle = System.Runtime.InteropServices.GCHandle.Alloc(s_Zero, System.Runtime.InteropServices.GCHandleType.Pinned);
            }
            return s_ZeroHandle.AddrOfPinnedObject();
        }
    }
}
