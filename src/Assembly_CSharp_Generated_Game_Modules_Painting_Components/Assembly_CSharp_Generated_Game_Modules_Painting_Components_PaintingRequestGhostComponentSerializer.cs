/*
 * Converts the PaintingRequest component to and from Unity NetCode ghost snapshots. Component
 * fields are flattened into a Snapshot struct and delta-encoded against a baseline under a 3-bit
 * change mask. The encoded stream is later decoded back into a snapshot, and then into the
 * component. GetState builds one static State the first time it succeeds, filling in metadata and
 * function pointers to the AOT_ wrappers. Those wrappers, and the public IGhostSerializer methods,
 * cast raw pointers and call the static *Generated methods, which do the actual work. The field
 * order Target, spawn tick, position x/y/z, colour r/g/b must stay identical across the serialize,
 * deserialize and prediction steps.
 */
using System;
using System.Runtime.CompilerServices;
using Assembly_CSharp_Generated_Game_Modules_Painting_Components;
using Game.Modules.Painting.Components;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Profiling;

namespace Assembly_CSharp_Generated_Game_Modules_Painting_Components
{
    /// <summary>
    /// Stateless serializer: every call site uses default(...) as the instance, so all persistent
    /// data lives in the static s_State fields, not in the struct.
    /// </summary>
    [BurstCompile]
    public struct Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer : IGhostSerializer
    {
        /// <summary>
        /// Flat wire form of PaintingRequest. The entity reference is held as a ghost id plus spawn
        /// tick, not as an Entity. Colour channels are widened from the component's bytes to uint
        /// so they can use the packed uint delta writers. All eight fields are 4 bytes, so
        /// SizeInSnapshot is 32 bytes when there is no padding.
        /// </summary>
        internal struct Snapshot
        {
            /// <summary>
            /// Ghost id of the referenced entity; 0 means no ghost reference, and
            /// CopyFromSnapshotGenerated skips the lookup for it.
            /// </summary>
            public int Target;
            /// <summary>
            /// Serialized network tick at which the referenced ghost spawned; it pairs with Target
            /// to form the lookup key.
            /// </summary>
            public uint TargetSpawnTick;
            public float TargetPosition_x;
            public float TargetPosition_y;
            public float TargetPosition_z;
            /// <summary>
            /// Holds a byte value (0 to 255) taken from the component's Color.r; the g and b fields
            /// below follow the same rule.
            /// </summary>
            public uint Color_r;
            public uint Color_g;
            public uint Color_b;
        }
        /// <summary>
        /// Bit 0 covers Target and its spawn tick, bit 1 covers all three position floats, and bit
        /// 2 covers all three colour channels. The literal 3 is repeated in ChangeMaskSizeInBits,
        /// GetState and every CopyTo/FromChangeMask call, so all of them must change together.
        /// </summary>
        private const int ChangeMaskBits = 3;
        /// <summary>
        /// Becomes true only once SetupFunctionPointers succeeds. In a world without server or
        /// client flags it stays false, and GetState rebuilds the state on its next call.
        /// </summary>
        private static bool s_StateInitialized;
        private static GhostComponentSerializer.State s_State;

        /// <summary>
        /// Each AOT_ wrapper is Burst-compiled with direct calls disabled and marked as a P/Invoke
        /// callback, so NetCode can call it through the function pointers stored in
        /// SetupFunctionPointers.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PostSerializeDelegate))]
        private static void AOT_PostSerialize(IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            // Hands the whole batch of count entities to the shared helper, which calls back into
            // this struct's methods for each entity.
            ComponentSerializationHelper<PaintingRequest, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer>.PostSerializeComponents(default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer), snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.SerializeDelegate))]
        private static void AOT_Serialize([NoAlias] IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, IntPtr componentData, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        {
            // compressionModel arrives by ref but is passed on as an in argument.
            ComponentSerializationHelper<PaintingRequest, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer>.SerializeComponents(default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer), stateData, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, in compressionModel, entityStartBit);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyToSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        {
            // Unlike the serialize wrappers, the copy helpers take the serializer instance as
            // their last argument.
            ComponentSerializationHelper<PaintingRequest, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer>.CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer));
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyFromSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        {
            // Fills component memory from snapshot memory for count entities, stepping by
            // snapshotStride and componentStride.
            ComponentSerializationHelper<PaintingRequest, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer>.CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer));
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.RestoreFromBackupDelegate))]
        private static void AOT_RestoreFromBackup(IntPtr componentData, IntPtr backupData)
        {
            default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer).RestoreFromBackup(componentData, backupData);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PredictDeltaDelegate))]
        private static void AOT_PredictDelta(IntPtr snapshotData, IntPtr baseline1Data, IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer).PredictDelta(snapshotData, baseline1Data, baseline2Data, ref predictor);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.DeserializeDelegate))]
        private static void AOT_Deserialize(IntPtr snapshotData, IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset)
        {
            // Arguments are reordered here: reader and compression model come first, and snapshot
            // and baseline pointers come last, matching Deserialize's signature.
            default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer).Deserialize(ref reader, in compressionModel, changeMaskData, startOffset, snapshotData, baselineData);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        private static void AOT_ReportPredictionErrors(IntPtr componentData, IntPtr backupData, IntPtr errorsList, int errorsCount)
        {
            // errorsList is a raw pointer to a float list with errorsCount entries, updated in
            // place by ReportPredictionErrorsGenerated.
            default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequestGhostComponentSerializer).ReportPredictionErrors(componentData, backupData, errorsList, errorsCount);
        }
        /// <summary>
        /// Returns false without assigning any pointer unless the world is flagged GameServer,
        /// GameClient or GameThinClient. That result keeps s_StateInitialized false in GetState.
        /// </summary>
        private static bool SetupFunctionPointers(ref GhostComponentSerializer.State state, ref SystemState systemState)
        {
            if (!systemState.WorldUnmanaged.Flags.HasFlag(WorldFlags.GameServer) && !systemState.WorldUnmanaged.Flags.HasFlag(WorldFlags.GameClient) && !systemState.WorldUnmanaged.Flags.HasFlag(WorldFlags.GameThinClient))
                return false;
            // Eight pointers are stored. CopyFromSnapshot and CopyToSnapshot share one delegate
            // type, so swapping their targets would still compile.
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
        /// Must equal the number of distinct mask bits used by the change-mask methods (bits 0, 1
        /// and 2).
        /// </summary>
        public int ChangeMaskSizeInBits => 3;
        public bool HasGhostFields => true;
        /// <summary>
        /// Taken from the Snapshot layout; with eight 4-byte fields this is 32.
        /// </summary>
        public int SizeInSnapshot => UnsafeUtility.SizeOf<Snapshot>();
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyToSnapshotGenerated(in GhostSerializerState serializerState, ref Snapshot snapshot, ref PaintingRequest component)
        {
            // These defaults remain when the referenced entity has no ghost entry: id 0 and the
            // invalid tick, which the receiver treats as no target.
            snapshot.Target = default;
            snapshot.TargetSpawnTick = NetworkTick.Invalid.SerializedData;
            // Looks up the target's ghost id and spawn tick by entity. The lookup fails for
            // Entity.Null or for an entity that is not a ghost.
            if (serializerState.GhostFromEntity.TryGetComponent(component.Target, out var targetGhost))
            {
                snapshot.Target = targetGhost.ghostId;
                snapshot.TargetSpawnTick = targetGhost.spawnTick.SerializedData;
            }
            // Position is copied as raw floats. Any quantization or tolerance happens only in the
            // packed float delta writer.
            snapshot.TargetPosition_x = component.TargetPosition.x;
            snapshot.TargetPosition_y = component.TargetPosition.y;
            snapshot.TargetPosition_z = component.TargetPosition.z;
            snapshot.Color_r = component.Color.r;
            snapshot.Color_g = component.Color.g;
            snapshot.Color_b = component.Color.b;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyFromSnapshotGenerated(in GhostDeserializerState deserializerState, ref PaintingRequest component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, ref Snapshot snapshotBefore, ref Snapshot snapshotAfter)
        {
            // Reset first, so that a missing or unresolved ghost leaves Target as the default
            // Entity rather than a stale value.
            component.Target = default;
            if (snapshotBefore.Target != 0)
            {
                // The key combines ghost id and spawn tick. A reused id with a different spawn
                // tick does not match, and Target stays default.
                if (deserializerState.GhostMap.TryGetValue(new SpawnedGhost{ghostId = snapshotBefore.Target, spawnTick = new NetworkTick{SerializedData = snapshotBefore.TargetSpawnTick}}, out var Targetghost))
                {
                    component.Target = Targetghost;
                }
            }
            // All values come from snapshotBefore only. snapshotAfter and both interpolation
            // factors are not read, so values jump between snapshots instead of blending.
            component.TargetPosition = new float3(snapshotBefore.TargetPosition_x, snapshotBefore.TargetPosition_y, snapshotBefore.TargetPosition_z);
            // The byte cast keeps only the low 8 bits, so a decoded 300 would become 44. Values
            // written from a byte are always 0 to 255.
            component.Color.r = (byte)snapshotBefore.Color_r;
            component.Color.g = (byte)snapshotBefore.Color_g;
            component.Color.b = (byte)snapshotBefore.Color_b;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RestoreFromBackupGenerated(ref PaintingRequest component, in PaintingRequest backup)
        {
            // Copies every replicated field from the backup, including Target, so a restore undoes
            // prediction for the whole component.
            component.Target = backup.Target;
            component.TargetPosition.x = backup.TargetPosition.x;
            component.TargetPosition.y = backup.TargetPosition.y;
            component.TargetPosition.z = backup.TargetPosition.z;
            component.Color.r = backup.Color.r;
            component.Color.g = backup.Color.g;
            component.Color.b = backup.Color.b;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void PredictDeltaGenerated(ref Snapshot snapshot, ref Snapshot baseline1, ref Snapshot baseline2, ref GhostDeltaPredictor predictor)
        {
            // Only the integer fields are predicted. Position floats keep whatever values the
            // snapshot already holds.
            snapshot.Target = predictor.PredictInt(snapshot.Target, baseline1.Target, baseline2.Target);
            // The uint-to-int-to-uint casts reinterpret bits, so a tick above int.MaxValue is
            // predicted as a negative int and then restored to the same bit pattern.
            snapshot.TargetSpawnTick = (uint)predictor.PredictInt((int)snapshot.TargetSpawnTick, (int)baseline1.TargetSpawnTick, (int)baseline2.TargetSpawnTick);
            snapshot.Color_r = (uint)predictor.PredictInt((int)snapshot.Color_r, (int)baseline1.Color_r, (int)baseline2.Color_r);
            snapshot.Color_g = (uint)predictor.PredictInt((int)snapshot.Color_g, (int)baseline1.Color_g, (int)baseline2.Color_g);
            snapshot.Color_b = (uint)predictor.PredictInt((int)snapshot.Color_b, (int)baseline1.Color_b, (int)baseline2.Color_b);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CalculateChangeMaskGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset)
        {
            // Example: if only Color_g differs (10 versus 12), the mask is 4 (binary 100). Floats
            // are compared exactly, so 0.0 and -0.0 count as equal, while a NaN always sets bit 1.
            uint changeMask = (0 | (snapshot.Target == baseline.Target && snapshot.TargetSpawnTick == baseline.TargetSpawnTick ? 0u : 1u) | (snapshot.TargetPosition_x != baseline.TargetPosition_x ? 2u : 0u) | (snapshot.TargetPosition_y != baseline.TargetPosition_y ? 2u : 0u) | (snapshot.TargetPosition_z != baseline.TargetPosition_z ? 2u : 0u) | (snapshot.Color_r != baseline.Color_r ? 4u : 0u) | (snapshot.Color_g != baseline.Color_g ? 4u : 0u) | (snapshot.Color_b != baseline.Color_b ? 4u : 0u));
            // Writes exactly 3 bits at startOffset into the shared change-mask buffer, which
            // Serialize later reads back.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, 3);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Reads the mask stored by CalculateChangeMask. The fields are written in a fixed
            // order that DeserializeGenerated must read in exactly the same order.
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, 3);
            {
                if ((changeMask & (1 << 0)) != 0)
                {
                    // Ghost id and spawn tick are sent together under bit 0, so a change in either
                    // sends both deltas.
                    writer.WritePackedIntDelta(snapshot.Target, baseline.Target, compressionModel);
                    writer.WritePackedUIntDelta(snapshot.TargetSpawnTick, baseline.TargetSpawnTick, compressionModel);
                }
                if ((changeMask & (1 << 1)) != 0)
                {
                    // Bit 1 is shared, so a change in x alone still writes the y and z deltas;
                    // they are simply zero.
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_x, baseline.TargetPosition_x, compressionModel);
                }
                if ((changeMask & (1 << 1)) != 0)
                {
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_y, baseline.TargetPosition_y, compressionModel);
                }
                if ((changeMask & (1 << 1)) != 0)
                {
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_z, baseline.TargetPosition_z, compressionModel);
                }
                if ((changeMask & (1 << 2)) != 0)
                {
                    // Bit 2 works like bit 1: one changed channel causes all three colour deltas
                    // to be written.
                    writer.WritePackedUIntDelta(snapshot.Color_r, baseline.Color_r, compressionModel);
                }
                if ((changeMask & (1 << 2)) != 0)
                {
                    writer.WritePackedUIntDelta(snapshot.Color_g, baseline.Color_g, compressionModel);
                }
                if ((changeMask & (1 << 2)) != 0)
                {
                    writer.WritePackedUIntDelta(snapshot.Color_b, baseline.Color_b, compressionModel);
                }
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeCombinedGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Builds the mask while writing instead of reading a precomputed one. Bit 0 is tested
            // before bits 1 and 2 are added, and the write order is the same as in
            // SerializeGenerated.
            uint changeMask = (0 | (snapshot.Target == baseline.Target && snapshot.TargetSpawnTick == baseline.TargetSpawnTick ? 0u : 1u));
            {
                if ((changeMask & (1 << 0)) != 0)
                {
                    writer.WritePackedIntDelta(snapshot.Target, baseline.Target, compressionModel);
                    writer.WritePackedUIntDelta(snapshot.TargetSpawnTick, baseline.TargetSpawnTick, compressionModel);
                }
                // The position bit is ORed in only now. Each group's bit is therefore set just
                // before its own fields are tested.
                changeMask |= (snapshot.TargetPosition_x != baseline.TargetPosition_x ? 2u : 0u) | (snapshot.TargetPosition_y != baseline.TargetPosition_y ? 2u : 0u) | (snapshot.TargetPosition_z != baseline.TargetPosition_z ? 2u : 0u);
                if ((changeMask & (1 << 1)) != 0)
                {
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_x, baseline.TargetPosition_x, compressionModel);
                }
                if ((changeMask & (1 << 1)) != 0)
                {
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_y, baseline.TargetPosition_y, compressionModel);
                }
                if ((changeMask & (1 << 1)) != 0)
                {
                    writer.WritePackedFloatDelta(snapshot.TargetPosition_z, baseline.TargetPosition_z, compressionModel);
                }
                // The colour bit is added last, following the same pattern as the position bit.
                changeMask |= (snapshot.Color_r != baseline.Color_r ? 4u : 0u) | (snapshot.Color_g != baseline.Color_g ? 4u : 0u) | (snapshot.Color_b != baseline.Color_b ? 4u : 0u);
                if ((changeMask & (1 << 2)) != 0)
                {
                    writer.WritePackedUIntDelta(snapshot.Color_r, baseline.Color_r, compressionModel);
                }
                if ((changeMask & (1 << 2)) != 0)
                {
                    writer.WritePackedUIntDelta(snapshot.Color_g, baseline.Color_g, compressionModel);
                }
                if ((changeMask & (1 << 2)) != 0)
                {
                    writer.WritePackedUIntDelta(snapshot.Color_b, baseline.Color_b, compressionModel);
                }
            }
            // The finished mask is stored only after all writes, so the reader learns which groups
            // are present in the stream.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, 3);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DeserializeGenerated(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset, ref Snapshot snapshot, ref Snapshot baseline)
        {
            // Reads the same 3 bits the writer stored for this entity.
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, 3);
            // When a group's bit is clear, its fields are copied from the baseline, so the
            // snapshot is always fully populated.
            if ((changeMask & (1 << 0)) != 0)
            {
                // Each read consumes data only when its bit is set. The read order must exactly
                // match the writers, or every later field decodes from the wrong bits.
                snapshot.Target = reader.ReadPackedIntDelta(baseline.Target, compressionModel);
                snapshot.TargetSpawnTick = reader.ReadPackedUIntDelta(baseline.TargetSpawnTick, compressionModel);
            }
            else
            {
                snapshot.Target = baseline.Target;
                snapshot.TargetSpawnTick = baseline.TargetSpawnTick;
            }
            // The three position reads share bit 1, mirroring the writer, which sends all three
            // components whenever any one of them changed.
            if ((changeMask & (1 << 1)) != 0)
            {
                snapshot.TargetPosition_x = reader.ReadPackedFloatDelta(baseline.TargetPosition_x, compressionModel);
            }
            else
            {
                snapshot.TargetPosition_x = baseline.TargetPosition_x;
            }
            if ((changeMask & (1 << 1)) != 0)
            {
                snapshot.TargetPosition_y = reader.ReadPackedFloatDelta(baseline.TargetPosition_y, compressionModel);
            }
            else
            {
                snapshot.TargetPosition_y = baseline.TargetPosition_y;
            }
            if ((changeMask & (1 << 1)) != 0)
            {
                snapshot.TargetPosition_z = reader.ReadPackedFloatDelta(baseline.TargetPosition_z, compressionModel);
            }
            else
            {
                snapshot.TargetPosition_z = baseline.TargetPosition_z;
            }
            // The colour channels share bit 2 and keep the full uint range here. Only
            // CopyFromSnapshotGenerated truncates them to bytes.
            if ((changeMask & (1 << 2)) != 0)
            {
                snapshot.Color_r = reader.ReadPackedUIntDelta(baseline.Color_r, compressionModel);
            }
            else
            {
                snapshot.Color_r = baseline.Color_r;
            }
            if ((changeMask & (1 << 2)) != 0)
            {
                snapshot.Color_g = reader.ReadPackedUIntDelta(baseline.Color_g, compressionModel);
            }
            else
            {
                snapshot.Color_g = baseline.Color_g;
            }
            if ((changeMask & (1 << 2)) != 0)
            {
                snapshot.Color_b = reader.ReadPackedUIntDelta(baseline.Color_b, compressionModel);
            }
            else
            {
                snapshot.Color_b = baseline.Color_b;
            }
        }
        /// <summary>
        /// Updates four running maxima in place: slot 0 holds the Euclidean distance between
        /// positions, and slots 1 to 3 hold the absolute r, g and b differences. Target is not
        /// compared. The list needs at least four entries. Example: r is 200 against a backup of
        /// 190, giving 10, but a slot that already holds 15 stays at 15.
        /// </summary>
        private static void ReportPredictionErrorsGenerated(in PaintingRequest component, in PaintingRequest backup, IntPtr errorsList, int errorsCount)
        {
            var errors = GhostComponentSerializer.ConvertToUnsafeList(errorsList, errorsCount);
            int errorIndex = 0;
            errors[errorIndex] = math.max(errors[errorIndex], math.distance(component.TargetPosition, backup.TargetPosition));
            ++errorIndex;
            // The ternary chooses the larger byte first, so the difference is the absolute value,
            // which is then widened to float.
            errors[errorIndex] = math.max(errors[errorIndex], (float)(component.Color.r > backup.Color.r ? component.Color.r - backup.Color.r : backup.Color.r - component.Color.r));
            ++errorIndex;
            errors[errorIndex] = math.max(errors[errorIndex], (float)(component.Color.g > backup.Color.g ? component.Color.g - backup.Color.g : backup.Color.g - component.Color.g));
            ++errorIndex;
            errors[errorIndex] = math.max(errors[errorIndex], (float)(component.Color.b > backup.Color.b ? component.Color.b - backup.Color.b : backup.Color.b - component.Color.b));
            ++errorIndex;
        }
        /// <summary>
        /// Appends ".TargetPosition,.Color.r,.Color.g,.Color.b" and returns 4. No comma is added
        /// before the first name, even if names already holds text. The order must match the slot
        /// order in ReportPredictionErrorsGenerated.
        /// </summary>
        internal static int GetPredictionErrorNamesGenerated(ref FixedString512Bytes names)
        {
            int errorIndex = 0;
            names.Append(errorIndex != 0 ? "," : "");names.Append(".TargetPosition"); ++errorIndex;
            names.Append(errorIndex != 0 ? "," : "");names.Append(".Color.r"); ++errorIndex;
            names.Append(errorIndex != 0 ? "," : "");names.Append(".Color.g"); ++errorIndex;
            names.Append(errorIndex != 0 ? "," : "");names.Append(".Color.b"); ++errorIndex;
            return errorIndex;
        }

        /// <summary>
        /// The public IGhostSerializer entry points reinterpret raw pointers as typed references
        /// through TypeCast and then delegate to the matching *Generated method.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyToSnapshot(in GhostSerializerState serializerState, [NoAlias] IntPtr snapshot, [NoAlias][ReadOnly] IntPtr component)
        {
            CopyToSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<PaintingRequest>(component));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyFromSnapshot(in GhostDeserializerState serializerState, [NoAlias] IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [NoAlias][ReadOnly] IntPtr snapshotBefore, [NoAlias][ReadOnly] IntPtr snapshotAfter)
        {
            CopyFromSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<PaintingRequest>(component), snapshotInterpolationFactor, snapshotInterpolationFactorRaw, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore), ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CalculateChangeMask([NoAlias][ReadOnly] IntPtr snapshot, [NoAlias][ReadOnly] IntPtr baseline,[NoAlias] IntPtr changeMaskData, int startOffset)
        {
            CalculateChangeMaskGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline),  changeMaskData,  startOffset);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PredictDelta([NoAlias] IntPtr snapshotData, [NoAlias] IntPtr baseline1Data, [NoAlias] IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // ref locals make the prediction write straight into the memory behind snapshotData.
            ref var snapshot =  ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotData);
            ref var baseline1 =  ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data);
            ref var baseline2 =  ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data);
            PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeWithPredictedBaseline([ReadOnly][NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline0, [ReadOnly][NoAlias] IntPtr baseline1, [ReadOnly][NoAlias] IntPtr baseline2, ref GhostDeltaPredictor predictor, [NoAlias][ReadOnly] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // var, not ref var, takes a value copy, so prediction changes only this local and
            // leaves the memory at baseline0 untouched.
            var baselineBase = GhostComponentSerializer.TypeCast<Snapshot>(baseline0);
            // Starts from baseline0's values and predicts the integer fields from baseline1 and
            // baseline2. Position stays as it is in baseline0.
            PredictDeltaGenerated(ref baselineBase, ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2), ref predictor);
            // Encodes the snapshot as deltas against the predicted baseline and computes and
            // stores the change mask in the same pass.
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref baselineBase, changeMaskData, startOffset, ref writer, in compressionModel);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeCombined([ReadOnly][NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline, [NoAlias][ReadOnly] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Used when no change mask has been computed yet; the combined path both decides and
            // writes the mask.
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline),  changeMaskData,  startOffset, ref writer, compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Serialize([ReadOnly][NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline, [NoAlias][ReadOnly] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Requires that CalculateChangeMask has already written this entity's mask at
            // startOffset.
            SerializeGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline),  changeMaskData,  startOffset, ref writer,  compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, [NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline)
        {
            // The changeMask pointer here is the same kind of buffer that the writer's mask was
            // stored into.
            DeserializeGenerated(ref reader,  compressionModel, changeMask,  startOffset, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RestoreFromBackup([NoAlias] IntPtr component, [ReadOnly][NoAlias] IntPtr backup)
        {
            RestoreFromBackupGenerated(ref GhostComponentSerializer.TypeCast<PaintingRequest>(component), in GhostComponentSerializer.TypeCast<PaintingRequest>(backup));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ReportPredictionErrors([NoAlias][ReadOnly] IntPtr component, [NoAlias][ReadOnly] IntPtr backup, IntPtr errorsList, int errorsCount)
        {
            // Both components are read by value through TypeCast and passed as in parameters.
            ReportPredictionErrorsGenerated(GhostComponentSerializer.TypeCast<PaintingRequest>(component), GhostComponentSerializer.TypeCast<PaintingRequest>(backup), errorsList, errorsCount);
        }

        /// <summary>
        /// Builds s_State lazily. Until SetupFunctionPointers succeeds, every call rebuilds the
        /// state, creates new profiler markers and recounts the error names.
        /// </summary>
        internal static GhostComponentSerializer.State GetState(ref SystemState state)
        {
            if (!s_StateInitialized)
            {
                // Assigning a new State resets PredictionErrorNames, so a rebuild after a failed
                // setup does not append the names twice. Both send-type flags and both owner flags
                // are set.
                s_State = new GhostComponentSerializer.State
                {
                    GhostFieldsHash = 13813402091210444050,
                    ComponentType = ComponentType.ReadWrite<PaintingRequest>(),
                    ComponentSize = UnsafeUtility.SizeOf<PaintingRequest>(),
                    SnapshotSize = UnsafeUtility.SizeOf<Snapshot>(),
                    ChangeMaskBits = 3,
                    PrefabType = GhostPrefabType.All,
                    SendMask = GhostSendType.OnlyPredictedClients | GhostSendType.AllClients,
                    SendToOwner = SendToOwnerType.SendToNonOwner | SendToOwnerType.SendToOwner,
                    VariantHash = 1637845838986210708,
                    SerializationStrategyIndex = -1,
                    SerializesEnabledBit = 1,
                    ProfilerMarker = new ProfilerMarker("Game.Modules.Painting.Components.PaintingRequest"),
                    VariantTypeFullNameHash = TypeHash.FNV1A64("Game.Modules.Painting.Components.PaintingRequest"),
                };
                // A zero-sized component still has a SizeOf of at least 1, so the size is forced
                // to 0 here.
                if (s_State.ComponentType.IsZeroSized)
                    s_State.ComponentSize = 0;
                // The component marker wraps the whole setup, with a second marker nested inside
                // it around the function-pointer and name work.
                s_State.ProfilerMarker.Begin();
                var markerSetDefault = new ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingRequest");
                markerSetDefault.Begin();
                // |= means the flag only moves from false to true; a failed setup never clears an
                // earlier success.
                s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);
                // Records 4 as the error count along with the four names, matching the slots
                // ReportPredictionErrorsGenerated fills.
                s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);
                markerSetDefault.End();
                s_State.ProfilerMarker.End();
            }
            // Returned even when setup failed, in which case this code has assigned none of the
            // function pointer fields.
            return s_State;
        }
    }
}
