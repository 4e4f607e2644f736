/*
 * Replicates the PaintingProcess component over Unity Netcode by converting it to a fixed-size
 * Snapshot and writing that snapshot as delta-compressed bits. On the sending side, CopyToSnapshot
 * fills a Snapshot from the component, CalculateChangeMask compares it with a baseline and stores
 * a 4-bit mask, and Serialize writes only the fields whose bit is set. On the receiving side,
 * Deserialize reads the same bits in the same order, fills unchanged fields from the baseline, and
 * CopyFromSnapshot writes the result back into the component. GetState builds a static State once
 * and stores in it function pointers to the Burst-compiled AOT_ entry points, and Netcode calls
 * these methods through those pointers. The mask must be computed before Serialize reads it, and
 * Serialize and Deserialize must test the bits and touch the fields in identical order.
 */
using AOT;
using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities.Serialization;
using Unity.Entities;
using Unity.NetCode;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Transforms;
using Game.Modules.Painting.Components;
using Unity.Scenes;
using Unity.Burst;
using Unity.Profiling;


namespace Assembly_CSharp_Generated_Game_Modules_Painting_Components
{
    /// <summary>
    /// Stateless serializer. It has no instance fields, so every `new` in the AOT_ entry points is
    /// only a handle for calling the interface methods.
    /// </summary>
    [BurstCompile]
    public struct Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer : IGhostSerializer
    {
        /// <summary>
        /// Wire form of PaintingProcess. An Entity handle is local to one world, so the Painter
        /// reference travels as a ghost id plus spawn tick, which the receiver resolves through its
        /// ghost map. The bool is widened to uint and the float3 is split into three floats so each
        /// field can be compared and delta-packed on its own.
        /// </summary>
        internal struct Snapshot
        {
            /// <summary>
            /// Ghost id of the painter, where 0 means no painter. CopyFromSnapshotGenerated skips
            /// the lookup when this is 0.
            /// </summary>
            public int Painter;
            /// <summary>
            /// Serialized spawn tick of the painter ghost. It pairs with Painter so that a reused
            /// ghost id from a different spawn does not resolve to the wrong entity.
            /// </summary>
            public uint PainterSpawnTick;
            /// <summary>
            /// Holds only 0 or 1, which lets it be sent as a single raw bit.
            /// </summary>
            public uint IsPainted;
            public float TargetPosition_x;
            public float TargetPosition_y;
            public float TargetPosition_z;
            public float ProgressRate;
        }
        /// <summary>
        /// Bit layout: bit 0 is Painter with its spawn tick, bit 1 is IsPainted, bit 2 covers all
        /// three TargetPosition axes, and bit 3 is ProgressRate. The value must agree with
        /// ChangeMaskSizeInBits.
        /// </summary>
        private const int ChangeMaskBits = 4;
        /// <summary>
        /// Set only once SetupFunctionPointers succeeds. Until then GetState rebuilds s_State on
        /// every call.
        /// </summary>
        private static bool s_StateInitialized;
        private static GhostComponentSerializer.State s_State;

        public int ChangeMaskSizeInBits => 4;
        public bool HasGhostFields => true;
        /// <summary>
        /// Seven 4-byte fields, so the Snapshot is 28 bytes under sequential layout.
        /// </summary>
        public int SizeInSnapshot => UnsafeUtility.SizeOf<Snapshot>();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyToSnapshotGenerated(in GhostSerializerState serializerState, ref Snapshot snapshot, ref PaintingProcess component)
        {
            // Starts from "no painter", id 0 with an invalid tick. A Painter entity that has no
            // ghost instance, including Entity.Null, is therefore sent as absent.
            snapshot.Painter = (int)0;
            snapshot.PainterSpawnTick = NetworkTick.Invalid.SerializedData;
            {
                var ghostInstanceFromEntity = serializerState.GhostFromEntity;
                // Looks up the ghost instance on the painter entity. The id and tick are copied
                // only when that entity is a ghost.
                if (ghostInstanceFromEntity.TryGetComponent(component.Painter, out var ghostInstancePainter))
                {
                    snapshot.Painter = (int)ghostInstancePainter.ghostId;
                    snapshot.PainterSpawnTick = ghostInstancePainter.spawnTick.SerializedData;
                }
                // Maps true to 1 and false to 0 for the one-bit raw write in the serializers.
                snapshot.IsPainted = (uint)(component.IsPainted ? 1 : 0);
                snapshot.TargetPosition_x = (float)component.TargetPosition.x;
                snapshot.TargetPosition_y = (float)component.TargetPosition.y;
                snapshot.TargetPosition_z = (float)component.TargetPosition.z;
                snapshot.ProgressRate = (float)component.ProgressRate;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyFromSnapshotGenerated(in GhostDeserializerState deserializerState, ref PaintingProcess component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, ref Snapshot snapshotBefore, ref Snapshot snapshotAfter)
        {
            // Cleared first so that an absent or not-yet-spawned painter ghost leaves Entity.Null
            // rather than a stale entity from an earlier update.
            component.Painter = default;
            if(snapshotBefore.Painter != 0)
            {
                // The key uses both the id and the spawn tick. If no spawned ghost matches,
                // component.Painter stays default.
                if(deserializerState.GhostMap.TryGetValue(new SpawnedGhost { ghostId = snapshotBefore.Painter, spawnTick = new NetworkTick { SerializedData = snapshotBefore.PainterSpawnTick }}, out var Painter))
                {
                    component.Painter = Painter;
                }
            }
            // The snapshotAfter value and both interpolation factors are not read anywhere in this
            // method. Every field takes its value straight from snapshotBefore with no blending.
            component.IsPainted = ((int) snapshotBefore.IsPainted) != 0;
            component.TargetPosition = new Unity.Mathematics.float3(snapshotBefore.TargetPosition_x, snapshotBefore.TargetPosition_y, snapshotBefore.TargetPosition_z);
            component.ProgressRate = snapshotBefore.ProgressRate;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RestoreFromBackupGenerated(ref PaintingProcess component, ref PaintingProcess backup)
        {
            // Copies each field back from the backup copy, undoing every change made to the
            // component since that backup was taken.
            component.Painter = backup.Painter;
            component.IsPainted = backup.IsPainted;
            component.TargetPosition.x = backup.TargetPosition.x;
            component.TargetPosition.y = backup.TargetPosition.y;
            component.TargetPosition.z = backup.TargetPosition.z;
            component.ProgressRate = backup.ProgressRate;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void PredictDeltaGenerated(ref Snapshot snapshot, ref Snapshot baseline1, ref Snapshot baseline2, ref GhostDeltaPredictor predictor)
        {
            // Only the Painter id and tick are predicted from the two older baselines. All other
            // fields keep whatever the snapshot already held, which is baseline0 when called from
            // SerializeWithPredictedBaseline.
            snapshot.Painter = predictor.PredictInt(snapshot.Painter, baseline1.Painter, baseline2.Painter);
            // The tick is cast to int so PredictInt can take it, and the result is cast back to
            // uint.
            snapshot.PainterSpawnTick = (uint) predictor.PredictInt((int) snapshot.PainterSpawnTick, (int) baseline1.PainterSpawnTick, baseline2.Painter);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CalculateChangeMaskGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset)
        {
            // The mask always starts at 0, so every bit reflects only this comparison.
            uint changeMask = (uint) 0;
            // Bit 0 is set if either the id or the tick differs, because both are needed to
            // identify the painter ghost.
            changeMask = (uint) (((snapshot.Painter != baseline.Painter || snapshot.PainterSpawnTick != baseline.PainterSpawnTick) ? 1 : 0));
            changeMask |= (uint) (((snapshot.IsPainted != baseline.IsPainted) ? 1 : 0) << 1);
            // The three axes all OR into bit 2, so a change on any axis sends all three. For
            // example, if only y changed, bit 2 is set, y is sent with its delta, and x and z are
            // each sent as a zero delta.
            changeMask |= (uint) (((snapshot.TargetPosition_x != baseline.TargetPosition_x) ? 1 : 0) << 2);
            changeMask |= (uint) (((snapshot.TargetPosition_y != baseline.TargetPosition_y) ? 1 : 0) << 2);
            changeMask |= (uint) (((snapshot.TargetPosition_z != baseline.TargetPosition_z) ? 1 : 0) << 2);
            changeMask |= (uint) (((snapshot.ProgressRate != baseline.ProgressRate) ? 1 : 0) << 3);
            // Stores the 4 bits at startOffset in the shared mask buffer, where SerializeGenerated
            // later reads them back.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Reads the mask that CalculateChangeMaskGenerated stored. Each set bit causes that
            // field to be written as a delta against the baseline; cleared bits write nothing.
            var changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset , ChangeMaskBits);
            if ((changeMask & (1 << 0)) != 0)
            {
                // The id and the tick are written together and in this order. DeserializeGenerated
                // reads them the same way.
                writer.WritePackedIntDelta(snapshot.Painter, baseline.Painter, compressionModel);
                writer.WritePackedUIntDelta(snapshot.PainterSpawnTick, baseline.PainterSpawnTick, compressionModel);
            }
            if ((changeMask & (1 << 1)) != 0)
                writer.WriteRawBits(snapshot.IsPainted, 1);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_x, baseline.TargetPosition_x, compressionModel);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_y, baseline.TargetPosition_y, compressionModel);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_z, baseline.TargetPosition_z, compressionModel);
            if ((changeMask & (1 << 3)) != 0)
                writer.WritePackedFloatDelta(snapshot.ProgressRate, baseline.ProgressRate, compressionModel);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeCombinedGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Computes the mask and writes the fields in a single pass, with no separate
            // CalculateChangeMask step. The wire order is the same as in SerializeGenerated, so
            // DeserializeGenerated can read either one.
            uint changeMask = (uint) 0;
            changeMask = (uint) (((snapshot.Painter != baseline.Painter || snapshot.PainterSpawnTick != baseline.PainterSpawnTick) ? 1 : 0));
            if ((changeMask & (1 << 0)) != 0)
            {
                writer.WritePackedIntDelta(snapshot.Painter, baseline.Painter, compressionModel);
                writer.WritePackedUIntDelta(snapshot.PainterSpawnTick, baseline.PainterSpawnTick, compressionModel);
            }
            changeMask |= (uint) (((snapshot.IsPainted != baseline.IsPainted) ? 1 : 0) << 1);
            if ((changeMask & (1 << 1)) != 0)
                writer.WriteRawBits(snapshot.IsPainted, 1);
            // As in CalculateChangeMaskGenerated, all three axes share bit 2 and are written as a
            // group.
            changeMask |= (uint) (((snapshot.TargetPosition_x != baseline.TargetPosition_x) ? 1 : 0) << 2);
            changeMask |= (uint) (((snapshot.TargetPosition_y != baseline.TargetPosition_y) ? 1 : 0) << 2);
            changeMask |= (uint) (((snapshot.TargetPosition_z != baseline.TargetPosition_z) ? 1 : 0) << 2);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_x, baseline.TargetPosition_x, compressionModel);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_y, baseline.TargetPosition_y, compressionModel);
            if ((changeMask & (1 << 2)) != 0)
                writer.WritePackedFloatDelta(snapshot.TargetPosition_z, baseline.TargetPosition_z, compressionModel);
            changeMask |= (uint) (((snapshot.ProgressRate != baseline.ProgressRate) ? 1 : 0) << 3);
            if ((changeMask & (1 << 3)) != 0)
                writer.WritePackedFloatDelta(snapshot.ProgressRate, baseline.ProgressRate, compressionModel);
            // Stores the finished mask so the change bits are recorded just as if
            // CalculateChangeMask had run.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DeserializeGenerated(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset, ref Snapshot snapshot, ref Snapshot baseline)
        {
            // Must test the bits and read the fields in exactly the order the serializers wrote
            // them. Reading in any other order would misalign every later value in the stream.
            var changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset , ChangeMaskBits);
            if ((changeMask & (1 << 0)) != 0)
            {
                snapshot.Painter = reader.ReadPackedIntDelta(baseline.Painter, compressionModel);
                snapshot.PainterSpawnTick = reader.ReadPackedUIntDelta(baseline.PainterSpawnTick, compressionModel);
            }
            else
            {
                snapshot.Painter = baseline.Painter;
                snapshot.PainterSpawnTick = baseline.PainterSpawnTick;
            }
            if ((changeMask & (1 << 1)) != 0)
                snapshot.IsPainted = reader.ReadRawBits(1);
            else
                snapshot.IsPainted = baseline.IsPainted;
            if ((changeMask & (1 << 2)) != 0)
                snapshot.TargetPosition_x = reader.ReadPackedFloatDelta(baseline.TargetPosition_x, compressionModel);
            else
                snapshot.TargetPosition_x = baseline.TargetPosition_x;
            if ((changeMask & (1 << 2)) != 0)
                snapshot.TargetPosition_y = reader.ReadPackedFloatDelta(baseline.TargetPosition_y, compressionModel);
            else
                snapshot.TargetPosition_y = baseline.TargetPosition_y;
            if ((changeMask & (1 << 2)) != 0)
                snapshot.TargetPosition_z = reader.ReadPackedFloatDelta(baseline.TargetPosition_z, compressionModel);
            else
                snapshot.TargetPosition_z = baseline.TargetPosition_z;
            if ((changeMask & (1 << 3)) != 0)
                snapshot.ProgressRate = reader.ReadPackedFloatDelta(baseline.ProgressRate, compressionModel);
            else
                snapshot.ProgressRate = baseline.ProgressRate;
        }

        /// <summary>
        /// Writes into error slots 0, 1 and 2, in the same order as the names in
        /// GetPredictionErrorNamesGenerated. Each slot keeps a running maximum across calls.
        /// Painter has no slot. The caller must supply at least three slots.
        /// </summary>
        private static void ReportPredictionErrorsGenerated(in PaintingProcess component, in PaintingProcess backup, IntPtr errorsList, int errorsCount)
        {
            var errors = GhostComponentSerializer.ConvertToUnsafeList(errorsList, errorsCount);
            int errorIndex = 0;
            // A mismatch in IsPainted counts as an error of 1.0 and a match counts as 0.
            errors[errorIndex] = math.max(errors[errorIndex], (component.IsPainted == backup.IsPainted ? 0.0f : 1.0f));
            ++errorIndex;
            // Uses the Euclidean distance between positions. For example, (0,0,0) against (3,4,0)
            // gives 5.
            errors[errorIndex] = math.max(errors[errorIndex], math.distance(component.TargetPosition, backup.TargetPosition));
            ++errorIndex;
            // Uses the absolute difference. For example, ProgressRate 0.75 against 0.5 gives 0.25.
            errors[errorIndex] = math.max(errors[errorIndex], math.abs(component.ProgressRate - backup.ProgressRate));
            ++errorIndex;
        }

        /// <summary>
        /// Builds ".IsPainted,.TargetPosition,.ProgressRate". The comma check skips the first name
        /// because nameCount is still 0 at that point. Returns 3, the number of error slots
        /// ReportPredictionErrorsGenerated fills.
        /// </summary>
        internal static int GetPredictionErrorNamesGenerated(ref FixedString512Bytes names)
        {
            int nameCount = 0;
            if (nameCount != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append((FixedString512Bytes)".IsPainted");
            ++nameCount;
            if (nameCount != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append((FixedString512Bytes)".TargetPosition");
            ++nameCount;
            if (nameCount != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append((FixedString512Bytes)".ProgressRate");
            ++nameCount;
            return nameCount;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyToSnapshot(in GhostSerializerState serializerState, [NoAlias]IntPtr snapshot, [NoAlias, ReadOnly]IntPtr component)
        {
            // Each public method reinterprets raw pointers as typed references with no check. The
            // caller must pass memory laid out as Snapshot or PaintingProcess, as the method
            // expects.
            CopyToSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<PaintingProcess>(component));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyFromSnapshot(in GhostDeserializerState serializerState, [NoAlias]IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [NoAlias, ReadOnly]IntPtr snapshotBefore, [NoAlias, ReadOnly]IntPtr snapshotAfter)
        {
            // Forwards both snapshot pointers, but only snapshotBefore affects the result.
            CopyFromSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<PaintingProcess>(component), (float) snapshotInterpolationFactor, (float) snapshotInterpolationFactorRaw, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore), ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CalculateChangeMask([NoAlias,ReadOnly]IntPtr snapshot, [NoAlias,ReadOnly]IntPtr baseline, [NoAlias]IntPtr changeMaskData, int startOffset)
        {
            // Compares the snapshot with a single baseline and writes 4 mask bits at startOffset.
            CalculateChangeMaskGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PredictDelta([NoAlias]IntPtr snapshotData, [NoAlias]IntPtr baseline1Data, [NoAlias]IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // Runs the prediction in place on the memory at snapshotData.
            PredictDeltaGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotData), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data), ref predictor);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeWithPredictedBaseline([NoAlias, ReadOnly]IntPtr snapshot, [NoAlias, ReadOnly]IntPtr baseline0, [NoAlias, ReadOnly]IntPtr baseline1, [NoAlias, ReadOnly]IntPtr baseline2, ref GhostDeltaPredictor predictor, [NoAlias, ReadOnly]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Copies baseline0 into a local so the prediction does not overwrite the caller's
            // baseline buffer.
            var predictedBaseline = GhostComponentSerializer.TypeCast<Snapshot>(baseline0);
            PredictDeltaGenerated(ref predictedBaseline, ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2), ref predictor);
            // Writes the snapshot as deltas against the predicted baseline, which yields small
            // deltas when the prediction is close. The receiver must rebuild the same predicted
            // baseline to decode it.
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref predictedBaseline, changeMaskData, startOffset, ref writer, in compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeCombined([NoAlias, ReadOnly]IntPtr snapshot, [NoAlias, ReadOnly]IntPtr baseline, [NoAlias, ReadOnly]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Computes the mask and writes the fields in one pass.
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, in compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Serialize([NoAlias, ReadOnly]IntPtr snapshot, [NoAlias, ReadOnly]IntPtr baseline, [NoAlias, ReadOnly]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Relies on a mask that CalculateChangeMask stored earlier at the same startOffset.
            SerializeGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, in compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, [NoAlias]IntPtr snapshot, [NoAlias, ReadOnly]IntPtr baseline)
        {
            // The parameter order differs from the inner method: the reader comes first and the
            // snapshot and baseline pointers last.
            DeserializeGenerated(ref reader, in compressionModel, changeMask, startOffset, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RestoreFromBackup([NoAlias]IntPtr component, [NoAlias, ReadOnly]IntPtr backup)
        {
            // Restores the component in place from the backup pointer.
            RestoreFromBackupGenerated(ref GhostComponentSerializer.TypeCast<PaintingProcess>(component), ref GhostComponentSerializer.TypeCast<PaintingProcess>(backup));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ReportPredictionErrors([NoAlias, ReadOnly]IntPtr component, [NoAlias, ReadOnly]IntPtr backup, IntPtr errorsList, int errorsCount)
        {
            // Adds this component's three error values into errorsList.
            ReportPredictionErrorsGenerated(in GhostComponentSerializer.TypeCast<PaintingProcess>(component), in GhostComponentSerializer.TypeCast<PaintingProcess>(backup), errorsList, errorsCount);
        }

        /// <summary>
        /// Builds the State lazily. If SetupFunctionPointers returns false, the flag stays unset
        /// and the next call repeats the whole setup.
        /// </summary>
        internal static GhostComponentSerializer.State GetState(ref SystemState state)
        {
            if (!s_StateInitialized)
            {
                s_State = new GhostComponentSerializer.State
                {
                    GhostFieldsHash = 12755632628494044929,
                    ComponentType = ComponentType.ReadWrite<PaintingProcess>(),
                    ComponentSize = UnsafeUtility.SizeOf<PaintingProcess>(),
                    SnapshotSize = UnsafeUtility.SizeOf<Snapshot>(),
                    ChangeMaskBits = ChangeMaskBits,
                    PrefabType = GhostPrefabType.All,
                    SendMask = GhostSendType.OnlyPredictedClients | GhostSendType.OnlyInterpolatedClients,
                    SendToOwner = SendToOwnerType.All,
                    VariantHash = 11744812339331621660,
                    SerializationStrategyIndex = -1,
                    SerializesEnabledBit = 1,
                    ProfilerMarker = new ProfilerMarker("Game.Modules.Painting.Components.PaintingProcess"),
                    VariantTypeFullNameHash = TypeHash.FNV1A64("Game.Modules.Painting.Components.PaintingProcess")
                };
                // For a zero-sized component type, the recorded size is forced to 0 rather than
                // the struct's reported size.
                if (s_State.ComponentType.IsZeroSized)
                {
                    s_State.ComponentSize = 0;
                }
                // The two profiler markers bracket only the setup work below, and they are ended
                // in the reverse order they were begun.
                s_State.ProfilerMarker.Begin();
                ProfilerMarker generatedProfilerMarker = new ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcess");
                generatedProfilerMarker.Begin();
                // Uses |= so the flag, once true, stays true.
                s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);
                // Fills the comma-separated name list and records the count, 3, which must match
                // the number of slots ReportPredictionErrors writes.
                s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);
                generatedProfilerMarker.End();
                s_State.ProfilerMarker.End();
            }
            return s_State;
        }

        private static bool SetupFunctionPointers(ref GhostComponentSerializer.State state, ref SystemState systemState)
        {
            // Returns false unless the world is flagged as a game server, game client or thin
            // client. In that case no pointers are installed and GetState does not cache.
            if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameServer) != WorldFlags.GameServer && (systemState.WorldUnmanaged.Flags & WorldFlags.GameClient) != WorldFlags.GameClient && (systemState.WorldUnmanaged.Flags & WorldFlags.GameThinClient) != WorldFlags.GameThinClient)
                return false;
            // Each pointer targets one of the static AOT_ entry points below.
            state.PostSerialize = new PortableFunctionPointer<GhostComponentSerializer.PostSerializeDelegate>(AOT_PostSerialize);
            state.Serialize = new PortableFunctionPointer<GhostComponentSerializer.SerializeDelegate>(AOT_Serialize);
            state.CopyFromSnapshot = new PortableFunctionPointer<GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyFromSnapshot);
            state.CopyToSnapshot = new PortableFunctionPointer<GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyToSnapshot);
            state.RestoreFromBackup = new PortableFunctionPointer<GhostComponentSerializer.RestoreFromBackupDelegate>(AOT_RestoreFromBackup);
            state.PredictDelta = new PortableFunctionPointer<GhostComponentSerializer.PredictDeltaDelegate>(AOT_PredictDelta);
            state.Deserialize = new PortableFunctionPointer<GhostComponentSerializer.DeserializeDelegate>(AOT_Deserialize);
            state.ReportPredictionErrors = new PortableFunctionPointer<GhostComponentSerializer.ReportPredictionErrorsDelegate>(AOT_ReportPredictionErrors);
            return true;
        }
        /// <summary>
        /// Static entry points marked for Mono callbacks so that they can be stored as function
        /// pointers. DisableDirectCall means Burst does not generate a direct-call path, so these
        /// are reached only through the pointers set in SetupFunctionPointers.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.PostSerializeDelegate))]
        private static void AOT_PostSerialize(IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            // Hands the whole batch of count entities to the shared helper. It walks the snapshots
            // by snapshotStride and uses this struct's methods for each one.
            ComponentSerializationHelper<PaintingProcess, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer>.PostSerializeComponents(new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer(), snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit);
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.SerializeDelegate))]
        private static void AOT_Serialize([NoAlias] IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, IntPtr componentData, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            // Serializes count snapshots spaced snapshotStride apart against the given baselines,
            // with mask bits starting at maskOffsetInBits.
            ComponentSerializationHelper<PaintingProcess, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer>.SerializeComponents(new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer(), stateData, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, compressionModel, entityStartBit);
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyToSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        {
            // Copies count components, spaced componentStride apart, into snapshots spaced
            // snapshotStride apart, calling CopyToSnapshot for each.
            ComponentSerializationHelper<PaintingProcess, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer>.CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer());
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyFromSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        {
            // Copies from the snapshots back into count components through CopyFromSnapshot.
            ComponentSerializationHelper<PaintingProcess, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer>.CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer());
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.RestoreFromBackupDelegate))]
        private static void AOT_RestoreFromBackup(IntPtr componentData, IntPtr backupData)
        {
            // Restores one component from its backup.
            new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer().RestoreFromBackup(componentData, backupData);
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.PredictDeltaDelegate))]
        private static void AOT_PredictDelta(IntPtr snapshotData, IntPtr baseline1Data, IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // Predicts the painter fields of one snapshot in place.
            new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer().PredictDelta(snapshotData, baseline1Data, baseline2Data, ref predictor);
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.DeserializeDelegate))]
        private static void AOT_Deserialize(IntPtr snapshotData, IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset)
        {
            // The delegate supplies the snapshot and baseline pointers first, and they are
            // reordered here to match Deserialize.
            new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer().Deserialize(ref reader, in compressionModel, changeMaskData, startOffset, snapshotData, baselineData);
        }
        [BurstCompile(DisableDirectCall = true)]
        [MonoPInvokeCallback(typeof(GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        private static void AOT_ReportPredictionErrors(IntPtr componentData, IntPtr backupData, IntPtr errorsList, int errorsCount)
        {
            // Reports prediction errors for one component against its backup.
            new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingProcessGhostComponentSerializer().ReportPredictionErrors(componentData, backupData, errorsList, errorsCount);
        }
    }
}
