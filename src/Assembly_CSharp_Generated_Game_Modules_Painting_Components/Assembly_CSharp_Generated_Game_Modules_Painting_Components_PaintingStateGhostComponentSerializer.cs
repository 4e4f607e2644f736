/*
 * Moves the replicated fields of PaintingState between three forms for Unity Netcode ghosts: the
 * live component, a fixed Snapshot record, and a delta-compressed bit stream. The sender copies
 * the component into a Snapshot and compares it with a baseline to build a 4-bit change mask. It
 * then writes packed deltas only for the field groups whose bit is set. The receiver reads the
 * same groups in the same order and copies unchanged groups from the baseline, then rebuilds the
 * component from two snapshots: colors are taken as they are, while Progress and Origin are
 * interpolated. GetState caches a static descriptor that wires the static AOT_ entry points into
 * function pointers, including the rollback and prediction-error hooks.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Burst;
using Game.Modules.Painting.Components;
using UnityEngine;
using Unity.Profiling;
using AOT;
namespace Assembly_CSharp_Generated_Game_Modules_Painting_Components
{
    /// <summary>
    /// The struct holds no instance fields. Every entry point works on a default or newly
    /// constructed instance, so all shared data lives in the two static fields near the end.
    /// </summary>
    [BurstCompile]
    public struct Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer : IGhostSerializer
    {
        /// <summary>
        /// Batch entry point, reached through the function pointer stored in SetupFunctionPointers.
        /// It passes the snapshot buffer, its stride, the change-mask bit offset and the baselines
        /// straight to the shared helper, and a default instance of this struct supplies the
        /// per-field logic.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.PostSerializeDelegate))]
        private static void AOT_PostSerialize(IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        { ComponentSerializationHelper<PaintingState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer>.PostSerializeComponents(default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer), snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit); }
        /// <summary>
        /// One bit per field group: bit 0 is BaseColor, bit 1 Color, bit 2 Progress and bit 3
        /// Origin. Any change to the grouping has to update this count, the shifts in both mask
        /// builders, and the masks tested in SerializeGenerated and DeserializeGenerated together.
        /// </summary>
        private const int ChangeMaskBits = 4;

        /// <summary>
        /// Widens each byte color channel to uint and stores Progress and Origin as plain floats,
        /// so the Snapshot holds exact copies with no quantization. For example, a red channel of
        /// 200 is stored as 200u.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyToSnapshotGenerated(in GhostSerializerState serializerState, ref Snapshot snapshot, ref PaintingState component)
        {
            snapshot.BaseColor_r = (uint) (component.BaseColor.r);

            snapshot.BaseColor_g = (uint) (component.BaseColor.g);

            snapshot.BaseColor_b = (uint) (component.BaseColor.b);

            snapshot.Color_r = (uint) (component.Color.r);

            snapshot.Color_g = (uint) (component.Color.g);

            snapshot.Color_b = (uint) (component.Color.b);

            snapshot.Progress = (float) (component.Progress);

            snapshot.Origin_x = (float) (component.Origin.x);

            snapshot.Origin_y = (float) (component.Origin.y);

            snapshot.Origin_z = (float) (component.Origin.z);
        }
        /// <summary>
        /// Batch copy from count components into the snapshot buffer. The two strides let the
        /// helper step through interleaved memory, one entry at a time.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyToSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        { ComponentSerializationHelper<PaintingState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer>.CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer)); }
        /// <summary>
        /// Reinterprets both raw pointers at offset zero as references, so the copy writes directly
        /// into the caller's snapshot memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyToSnapshot(in GhostSerializerState serializerState, IntPtr snapshot, IntPtr component)
        {
            CopyToSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref GhostComponentSerializer.TypeCast<PaintingState>(component, 0));
        }
        /// <summary>
        /// Rebuilds the component for display from two snapshots that bracket the current time. How
        /// each field is treated depends on its kind: colors snap to the earlier value, Progress is
        /// blended unless it jumped, and Origin is always blended.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyFromSnapshotGenerated(in GhostDeserializerState deserializerState, ref PaintingState component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, ref Snapshot snapshotBefore, ref Snapshot snapshotAfter)
        {
            // None of the six color channels is interpolated. Each one comes from snapshotBefore
            // and is narrowed back to byte.
            component.BaseColor.r = (byte) (snapshotBefore.BaseColor_r);

            component.BaseColor.g = (byte) (snapshotBefore.BaseColor_g);

            component.BaseColor.b = (byte) (snapshotBefore.BaseColor_b);

            component.Color.r = (byte) (snapshotBefore.Color_r);

            component.Color.g = (byte) (snapshotBefore.Color_g);

            component.Color.b = (byte) (snapshotBefore.Color_b);

            // The snapshotInterpolationFactor passed in is replaced by the raw factor before
            // Progress is blended.
            snapshotInterpolationFactor = snapshotInterpolationFactorRaw;
            // The jump check uses squared distance. For example, Progress going from 0.2 to 0.9
            // gives 0.49, which exceeds 0.3025, so the factor becomes 0 and the component takes
            // the earlier value 0.2 instead of a blend. Going from 0.2 to 0.6 gives 0.16, so the
            // value is blended.
            if (math.distancesq(snapshotBefore.Progress, snapshotAfter.Progress) > 0.3025)
                snapshotInterpolationFactor = 0;
            component.Progress = (float) (math.lerp(snapshotBefore.Progress, snapshotAfter.Progress, snapshotInterpolationFactor));

            // The factor is reset here because the Progress branch may have set it to zero. Origin
            // has no jump check, so even a large move is blended with the raw factor rather than
            // snapped.
            snapshotInterpolationFactor = snapshotInterpolationFactorRaw;
            var snapshotBeforeVariable__Origin = new float3(snapshotBefore.Origin_x, snapshotBefore.Origin_y, snapshotBefore.Origin_z);
            var snapshotAfterVariable__Origin = new float3(snapshotAfter.Origin_x, snapshotAfter.Origin_y, snapshotAfter.Origin_z);
            component.Origin = math.lerp(snapshotBeforeVariable__Origin, snapshotAfterVariable__Origin, snapshotInterpolationFactor);
        }
        /// <summary>
        /// Receiving-side batch counterpart of AOT_CopyToSnapshot. The shared helper decides which
        /// pair of snapshots each entry is built from.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyFromSnapshot(IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, IntPtr componentData, int componentStride, int count)
        { ComponentSerializationHelper<PaintingState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer>.CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer)); }
        /// <summary>
        /// Reinterprets the component and both snapshot pointers in place; the two factors are
        /// passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyFromSnapshot(in GhostDeserializerState serializerState, IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, IntPtr snapshotBefore, IntPtr snapshotAfter)
        {
            CopyFromSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<PaintingState>(component, 0), snapshotInterpolationFactor, snapshotInterpolationFactorRaw, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter, 0));
        }
        /// <summary>
        /// Compares every snapshot field with the baseline using exact equality and ORs the result
        /// into that field's group bit, so one differing channel marks its whole group. For
        /// example, if only Color_g and Origin_z differ, the mask is 2 | 8 = 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CalculateChangeMaskGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset)
        {
            uint changeMask = (uint) 0;


            changeMask = (uint) (((snapshot.BaseColor_r != baseline.BaseColor_r) ? 1 : 0));

            changeMask |= (uint) (((snapshot.BaseColor_g != baseline.BaseColor_g) ? 1 : 0));

            changeMask |= (uint) (((snapshot.BaseColor_b != baseline.BaseColor_b) ? 1 : 0));

            changeMask |= (uint) (((snapshot.Color_r != baseline.Color_r) ? 1 : 0) << 1);

            changeMask |= (uint) (((snapshot.Color_g != baseline.Color_g) ? 1 : 0) << 1);

            changeMask |= (uint) (((snapshot.Color_b != baseline.Color_b) ? 1 : 0) << 1);

            // The float comparison is exact, so even a tiny drift in Progress sets bit 2 and costs
            // a delta write.
            changeMask |= (uint) (((snapshot.Progress != baseline.Progress) ? 1 : 0) << 2);

            changeMask |= (uint) (((snapshot.Origin_x != baseline.Origin_x) ? 1 : 0) << 3);

            changeMask |= (uint) (((snapshot.Origin_y != baseline.Origin_y) ? 1 : 0) << 3);

            changeMask |= (uint) (((snapshot.Origin_z != baseline.Origin_z) ? 1 : 0) << 3);

            // Stores the low ChangeMaskBits bits at startOffset in the shared mask buffer.
            // SerializeGenerated reads them back from there instead of comparing again.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
        }
        /// <summary>
        /// Public form of the mask builder; it only reinterprets the two snapshot pointers.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CalculateChangeMask([NoAlias][ReadOnly] IntPtr snapshot, [NoAlias][ReadOnly] IntPtr baseline, [NoAlias] IntPtr changeMaskData, int startOffset)
        {
            CalculateChangeMaskGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0), changeMaskData, startOffset);
        }
        /// <summary>
        /// Batch serializer for count entities. Besides the snapshot buffer, it passes the
        /// component data and the per-entity start-bit table through to the shared helper.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.SerializeDelegate))]
        private static void AOT_Serialize([NoAlias] IntPtr stateData, IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, IntPtr componentData, int count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
        { ComponentSerializationHelper<PaintingState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer>.SerializeComponents(default(Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer), stateData, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, compressionModel, entityStartBit); }
        /// <summary>
        /// Uses the mask already stored for this entity rather than recomparing, and writes a
        /// packed delta against the baseline for each field in a set group. The stream carries no
        /// field tags, so this write order must match DeserializeGenerated exactly. For example,
        /// mask 2 writes the Color_r, Color_g and Color_b deltas and nothing else.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, ChangeMaskBits);

            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_r, baseline.BaseColor_r, compressionModel);

            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_g, baseline.BaseColor_g, compressionModel);

            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_b, baseline.BaseColor_b, compressionModel);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_r, baseline.Color_r, compressionModel);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_g, baseline.Color_g, compressionModel);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_b, baseline.Color_b, compressionModel);

            // Floats go through the float delta writer, while the color channels above use the
            // uint one with the same compression model.
            if ((changeMask & 4u) != 0)
                writer.WritePackedFloatDelta(snapshot.Progress, baseline.Progress, compressionModel);

            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_x, baseline.Origin_x, compressionModel);

            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_y, baseline.Origin_y, compressionModel);

            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_z, baseline.Origin_z, compressionModel);
        }
        /// <summary>
        /// Single-pass variant: it adds each group's bit to the mask and writes that group's deltas
        /// right away, giving the same stream order as SerializeGenerated. The finished mask is
        /// stored in changeMaskData only after every write is done.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeCombinedGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            uint changeMask = (uint) 0;


            changeMask = (uint) (((snapshot.BaseColor_r != baseline.BaseColor_r) ? 1 : 0));

            changeMask |= (uint) (((snapshot.BaseColor_g != baseline.BaseColor_g) ? 1 : 0));

            changeMask |= (uint) (((snapshot.BaseColor_b != baseline.BaseColor_b) ? 1 : 0));

            // Testing bit 0 here is correct even though the mask is still partial, because each
            // test checks only the group just added.
            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_r, baseline.BaseColor_r, compressionModel);

            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_g, baseline.BaseColor_g, compressionModel);

            if ((changeMask & 1u) != 0)
                writer.WritePackedUIntDelta(snapshot.BaseColor_b, baseline.BaseColor_b, compressionModel);

            // Shifting by one places Color in bit 1 without disturbing the BaseColor bit already
            // in the mask.
            changeMask |= (uint) (((snapshot.Color_r != baseline.Color_r) ? 1 : 0) << 1);

            changeMask |= (uint) (((snapshot.Color_g != baseline.Color_g) ? 1 : 0) << 1);

            changeMask |= (uint) (((snapshot.Color_b != baseline.Color_b) ? 1 : 0) << 1);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_r, baseline.Color_r, compressionModel);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_g, baseline.Color_g, compressionModel);

            if ((changeMask & 2u) != 0)
                writer.WritePackedUIntDelta(snapshot.Color_b, baseline.Color_b, compressionModel);

            changeMask |= (uint) (((snapshot.Progress != baseline.Progress) ? 1 : 0) << 2);

            if ((changeMask & 4u) != 0)
                writer.WritePackedFloatDelta(snapshot.Progress, baseline.Progress, compressionModel);

            changeMask |= (uint) (((snapshot.Origin_x != baseline.Origin_x) ? 1 : 0) << 3);

            changeMask |= (uint) (((snapshot.Origin_y != baseline.Origin_y) ? 1 : 0) << 3);

            changeMask |= (uint) (((snapshot.Origin_z != baseline.Origin_z) ? 1 : 0) << 3);

            // The last group written. The mask now holds all four bits, ready to be stored below.
            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_x, baseline.Origin_x, compressionModel);

            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_y, baseline.Origin_y, compressionModel);

            if ((changeMask & 8u) != 0)
                writer.WritePackedFloatDelta(snapshot.Origin_z, baseline.Origin_z, compressionModel);

            // The mask saved here lets the stored bits match exactly what was written to the
            // stream.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeCombined(IntPtr snapshot, IntPtr baseline, [NoAlias] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0), changeMaskData, startOffset, ref writer, compressionModel);
        }
        /// <summary>
        /// Overwrites only the six color fields of snapshot with the predictor's estimate, based on
        /// baseline1 and baseline2. Progress and Origin keep their current values, so for those
        /// fields the baseline stays plain.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void PredictDeltaGenerated(ref Snapshot snapshot, ref Snapshot baseline1, ref Snapshot baseline2, ref GhostDeltaPredictor predictor)
        {
            snapshot.BaseColor_r = (uint) (predictor.PredictInt((int) snapshot.BaseColor_r, (int) baseline1.BaseColor_r, (int) baseline2.BaseColor_r));

            snapshot.BaseColor_g = (uint) (predictor.PredictInt((int) snapshot.BaseColor_g, (int) baseline1.BaseColor_g, (int) baseline2.BaseColor_g));

            snapshot.BaseColor_b = (uint) (predictor.PredictInt((int) snapshot.BaseColor_b, (int) baseline1.BaseColor_b, (int) baseline2.BaseColor_b));

            snapshot.Color_r = (uint) (predictor.PredictInt((int) snapshot.Color_r, (int) baseline1.Color_r, (int) baseline2.Color_r));

            snapshot.Color_g = (uint) (predictor.PredictInt((int) snapshot.Color_g, (int) baseline1.Color_g, (int) baseline2.Color_g));

            snapshot.Color_b = (uint) (predictor.PredictInt((int) snapshot.Color_b, (int) baseline1.Color_b, (int) baseline2.Color_b));
        }
        /// <summary>
        /// Handles a single entity, so it builds an instance and calls PredictDelta directly
        /// instead of going through the batch helper.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.PredictDeltaDelegate))]
        private static void AOT_PredictDelta(IntPtr snapshotData, IntPtr baseline1Data, IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        { new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer().PredictDelta(snapshotData, baseline1Data, baseline2Data, ref predictor); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PredictDelta([NoAlias] IntPtr snapshotData, [NoAlias] IntPtr baseline1Data, [NoAlias] IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // These are ref locals, so PredictDeltaGenerated changes the buffer behind
            // snapshotData in place.
            ref var snapshot = ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotData, 0);
            ref var baseline1 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data, 0);
            ref var baseline2 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data, 0);

            PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
        }

        /// <summary>
        /// Delta-encodes snapshot against a predicted baseline instead of a stored one, and
        /// computes and stores a fresh mask against that prediction.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeWithPredictedBaseline([ReadOnly][NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline0, [ReadOnly][NoAlias] IntPtr baseline1, [ReadOnly][NoAlias] IntPtr baseline2, ref GhostDeltaPredictor predictor, [NoAlias][ReadOnly] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Assigning the ref result to a non-ref local copies the struct. The prediction below
            // therefore changes only this copy, and the memory behind baseline0 is not modified.
            Snapshot newBaseline0 = GhostComponentSerializer.TypeCast<Snapshot>(baseline0, 0);
            PredictDeltaGenerated(ref newBaseline0, ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2, 0), ref predictor);
            // The predicted copy serves as the baseline, so the deltas written here decode
            // correctly only against the same predicted values.
            SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref newBaseline0, changeMaskData, startOffset, ref writer, compressionModel);
        }

        /// <summary>
        /// Depends on a mask already stored by CalculateChangeMask for the same snapshot, baseline
        /// and startOffset. An unset or stale mask would make the written fields disagree with what
        /// the reader expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Serialize([ReadOnly][NoAlias] IntPtr snapshot, [ReadOnly][NoAlias] IntPtr baseline, [NoAlias][ReadOnly] IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            SerializeGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0), changeMaskData, startOffset, ref writer, compressionModel);
        }
        /// <summary>
        /// Mirror of SerializeGenerated: for each set group it reads a delta against the baseline
        /// in the same order, and otherwise copies the baseline value, so every Snapshot field is
        /// assigned. For example, mask 4 reads one float for Progress and copies the other nine
        /// fields from the baseline.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DeserializeGenerated(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset, ref Snapshot snapshot, ref Snapshot baseline)
        {
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, ChangeMaskBits);
            if ((changeMask & 1u) != 0)
                snapshot.BaseColor_r = reader.ReadPackedUIntDelta(baseline.BaseColor_r, compressionModel);
            else
                snapshot.BaseColor_r = baseline.BaseColor_r;

            if ((changeMask & 1u) != 0)
                snapshot.BaseColor_g = reader.ReadPackedUIntDelta(baseline.BaseColor_g, compressionModel);
            else
                snapshot.BaseColor_g = baseline.BaseColor_g;

            if ((changeMask & 1u) != 0)
                snapshot.BaseColor_b = reader.ReadPackedUIntDelta(baseline.BaseColor_b, compressionModel);
            else
                snapshot.BaseColor_b = baseline.BaseColor_b;

            if ((changeMask & 2u) != 0)
                snapshot.Color_r = reader.ReadPackedUIntDelta(baseline.Color_r, compressionModel);
            else
                snapshot.Color_r = baseline.Color_r;

            if ((changeMask & 2u) != 0)
                snapshot.Color_g = reader.ReadPackedUIntDelta(baseline.Color_g, compressionModel);
            else
                snapshot.Color_g = baseline.Color_g;

            if ((changeMask & 2u) != 0)
                snapshot.Color_b = reader.ReadPackedUIntDelta(baseline.Color_b, compressionModel);
            else
                snapshot.Color_b = baseline.Color_b;

            if ((changeMask & 4u) != 0)
                snapshot.Progress = reader.ReadPackedFloatDelta(baseline.Progress, compressionModel);
            else
                snapshot.Progress = baseline.Progress;

            if ((changeMask & 8u) != 0)
                snapshot.Origin_x = reader.ReadPackedFloatDelta(baseline.Origin_x, compressionModel);
            else
                snapshot.Origin_x = baseline.Origin_x;

            if ((changeMask & 8u) != 0)
                snapshot.Origin_y = reader.ReadPackedFloatDelta(baseline.Origin_y, compressionModel);
            else
                snapshot.Origin_y = baseline.Origin_y;

            if ((changeMask & 8u) != 0)
                snapshot.Origin_z = reader.ReadPackedFloatDelta(baseline.Origin_z, compressionModel);
            else
                snapshot.Origin_z = baseline.Origin_z;
        }
        /// <summary>
        /// The arguments are reordered here, with snapshotData and baselineData moving to the end
        /// to match Deserialize's parameter list.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.DeserializeDelegate))]
        private static void AOT_Deserialize(IntPtr snapshotData, IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset)
        { new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer().Deserialize(ref reader, compressionModel, changeMaskData, startOffset, snapshotData, baselineData); }
        /// <summary>
        /// Reinterprets the snapshot and baseline pointers and reads into the snapshot in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, IntPtr snapshot, IntPtr baseline)
        { DeserializeGenerated(ref reader, compressionModel, changeMask, startOffset, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0)); }
        /// <summary>
        /// Copies the ten replicated values from backup into the component field by field. Only
        /// these values are restored; any other state of the component is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RestoreFromBackupGenerated(ref PaintingState component, ref PaintingState backup)
        {
            component.BaseColor.r = backup.BaseColor.r;

            component.BaseColor.g = backup.BaseColor.g;

            component.BaseColor.b = backup.BaseColor.b;

            component.Color.r = backup.Color.r;

            component.Color.g = backup.Color.g;

            component.Color.b = backup.Color.b;

            component.Progress = backup.Progress;

            component.Origin.x = backup.Origin.x;

            component.Origin.y = backup.Origin.y;

            component.Origin.z = backup.Origin.z;
        }
        /// <summary>
        /// Single-entity entry point for restoring a component from its backup, used through the
        /// function pointer stored in SetupFunctionPointers.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.RestoreFromBackupDelegate))]
        private static void AOT_RestoreFromBackup(IntPtr componentData, IntPtr backupData)
        { new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer().RestoreFromBackup(componentData, backupData); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RestoreFromBackup([NoAlias] IntPtr component, [NoAlias] IntPtr backup)
        {
            RestoreFromBackupGenerated(ref GhostComponentSerializer.TypeCast<PaintingState>(component, 0), ref GhostComponentSerializer.TypeCast<PaintingState>(backup, 0));
        }
        /// <summary>
        /// Keeps a running maximum per error slot, comparing the component with its backup. It
        /// writes slots 0 to 7 in the same order as the names from
        /// GetPredictionErrorNamesGenerated, so the list must have at least eight entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void ReportPredictionErrorsGenerated(in PaintingState component, in PaintingState backup, IntPtr errorsList, int errorsCount)
        {
            var unsafeList = GhostComponentSerializer.ConvertToUnsafeList(errorsList, errorsCount);

            int index = 0;
            // The larger byte is subtracted from the smaller one's counterpart to get an absolute
            // difference. For example, component 10 and backup 250 give 240, and the slot keeps
            // 240 unless it already held more.
            unsafeList[index] = math.max(unsafeList[index], (float) ((component.BaseColor.r > backup.BaseColor.r) ? (component.BaseColor.r - backup.BaseColor.r) : (backup.BaseColor.r - component.BaseColor.r)));
            ++index;

            unsafeList[index] = math.max(unsafeList[index], (float) ((component.BaseColor.g > backup.BaseColor.g) ? (component.BaseColor.g - backup.BaseColor.g) : (backup.BaseColor.g - component.BaseColor.g)));
            ++index;

            unsafeList[index] = math.max(unsafeList[index], (float) ((component.BaseColor.b > backup.BaseColor.b) ? (component.BaseColor.b - backup.BaseColor.b) : (backup.BaseColor.b - component.BaseColor.b)));
            ++index;

            unsafeList[index] = math.max(unsafeList[index], (float) ((component.Color.r > backup.Color.r) ? (component.Color.r - backup.Color.r) : (backup.Color.r - component.Color.r)));
            ++index;

            unsafeList[index] = math.max(unsafeList[index], (float) ((component.Color.g > backup.Color.g) ? (component.Color.g - backup.Color.g) : (backup.Color.g - component.Color.g)));
            ++index;

            unsafeList[index] = math.max(unsafeList[index], (float) ((component.Color.b > backup.Color.b) ? (component.Color.b - backup.Color.b) : (backup.Color.b - component.Color.b)));
            ++index;

            // Progress uses a plain absolute difference, so 0.4 against 0.75 reports 0.35.
            unsafeList[index] = math.max(unsafeList[index], math.abs(component.Progress - backup.Progress));
            ++index;

            // Origin takes a single slot using Euclidean distance, so an offset of (3, 4, 0)
            // reports 5.
            unsafeList[index] = math.max(unsafeList[index], math.distance(component.Origin, backup.Origin));
            ++index;
        }
        /// <summary>
        /// Single-entity entry point that compares one component with its backup and updates the
        /// error list.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallbackAttribute(typeof(GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        private static void AOT_ReportPredictionErrors(IntPtr componentData, IntPtr backupData, IntPtr errorsList, int errorsCount)
        { new Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingStateGhostComponentSerializer().ReportPredictionErrors(componentData, backupData, errorsList, errorsCount); }
        /// <summary>
        /// Reinterprets both pointers as read-only component references before comparing them.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ReportPredictionErrors([NoAlias][ReadOnly] IntPtr component, [NoAlias][ReadOnly] IntPtr backup, IntPtr errorsList, int errorsCount)
        {
            ReportPredictionErrorsGenerated(in GhostComponentSerializer.TypeCast<PaintingState>(component, 0), in GhostComponentSerializer.TypeCast<PaintingState>(backup, 0), errorsList, errorsCount);
        }


        /// <summary>
        /// Appends one name per error slot, comma-separated and in slot order, and returns the
        /// count, 8, which GetState stores as NumPredictionErrors. The index check skips the comma
        /// before the first name, giving ".BaseColor.r,.BaseColor.g,...,.Origin".
        /// </summary>
        internal static int GetPredictionErrorNamesGenerated(ref FixedString512Bytes names)
        {
            int index = 0;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".BaseColor.r"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".BaseColor.g"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".BaseColor.b"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".Color.r"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".Color.g"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".Color.b"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".Progress"));
            ++index;

            if (index != 0)
                names.Append(new FixedString32Bytes(","));
            names.Append(new FixedString512Bytes(".Origin"));
            ++index;

            return index;
        }

        /// <summary>
        /// These report the same mask width and snapshot size that GetState records. Every field is
        /// always written, so HasGhostFields is true.
        /// </summary>
        public int ChangeMaskSizeInBits => ChangeMaskBits;
        public bool HasGhostFields => true;
        public int SizeInSnapshot => UnsafeUtility.SizeOf<Snapshot>();

        // Snapshot Data for Component
        internal struct Snapshot
        {
            /// <summary>
            /// Colors are held as uint rather than byte so they can use the packed uint delta
            /// calls. All ten fields are four bytes each.
            /// </summary>
            public uint BaseColor_r;
            public uint BaseColor_g;
            public uint BaseColor_b;
            public uint Color_r;
            public uint Color_g;
            public uint Color_b;
            /// <summary>
            /// Progress and Origin are stored as raw floats with no quantization.
            /// </summary>
            public float Progress;
            public float Origin_x;
            public float Origin_y;
            public float Origin_z;
        }

        /// <summary>
        /// Becomes true only once SetupFunctionPointers succeeds. A call from a world that is not a
        /// server, client or thin client leaves it false, so the descriptor is built again on the
        /// next call.
        /// </summary>
        private static bool s_StateInitialized;
        /// <summary>
        /// Shared by every caller of GetState once it has been built.
        /// </summary>
        private static GhostComponentSerializer.State s_State;

        /// <summary>
        /// Lazily builds and returns the cached descriptor. If the world flags caused setup to be
        /// skipped, the returned descriptor has its function-pointer fields unset.
        /// </summary>
        internal static GhostComponentSerializer.State GetState(ref SystemState state)
        {
            if (!s_StateInitialized)
            {
                s_State = new GhostComponentSerializer.State
                {
                    GhostFieldsHash = 6201893306404932997,
                    ComponentType = ComponentType.ReadWrite<PaintingState>(),
                    ComponentSize = UnsafeUtility.SizeOf<PaintingState>(),
                    SnapshotSize = UnsafeUtility.SizeOf<Snapshot>(),
                    ChangeMaskBits = ChangeMaskBits,
                    PrefabType = GhostPrefabType.All,
                    SendMask = GhostSendType.AllClients,
                    SendToOwner = SendToOwnerType.All,
                    VariantHash = 18030640223250515796,
                    VariantTypeFullNameHash = Unity.Entities.TypeHash.FNV1A64("Game.Modules.Painting.Components.PaintingState"),
                    SerializationStrategyIndex = -1,
                    SerializesEnabledBit = 0,
                    ProfilerMarker = new ProfilerMarker("Game.Modules.Painting.Components.PaintingState"),
                };
                // Zero-sized component types report a size of 0 instead of the value SizeOf
                // returned.
                if (s_State.ComponentType.IsZeroSized)
                    s_State.ComponentSize = 0;
                // Two profiler markers bracket the setup, so its cost shows under both the
                // component's name and the serializer's name.
                s_State.ProfilerMarker.Begin();
                ProfilerMarker markerAssembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingState = new ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingState");
                markerAssembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingState.Begin();
                // The |= leaves the flag false when setup is skipped, so initialization is retried
                // on the next call instead of caching an incomplete descriptor.
                s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);
                // Stores the slot count returned by the name builder, so NumPredictionErrors is 8
                // and matches the slots written by ReportPredictionErrorsGenerated.
                s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);
                markerAssembly_CSharp_Generated_Game_Modules_Painting_Components_PaintingState.End();
                s_State.ProfilerMarker.End();
            }

            return s_State;
        }

        /// <summary>
        /// Returns false without touching state unless the world flags include GameServer,
        /// GameClient or GameThinClient. Otherwise it stores a function pointer to each of the
        /// eight static AOT_ entry points and returns true.
        /// </summary>
        private static bool SetupFunctionPointers(ref GhostComponentSerializer.State state, ref SystemState systemState)
        {
            // Each test compares the masked value with the whole flag, so a flag counts only when
            // all of its bits are present.
            if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameServer) != WorldFlags.GameServer &&
                (systemState.WorldUnmanaged.Flags & WorldFlags.GameClient) != WorldFlags.GameClient &&
                (systemState.WorldUnmanaged.Flags & WorldFlags.GameThinClient) != WorldFlags.GameThinClient)
                return false;
            state.PostSerialize = new PortableFunctionPointer<GhostComponentSerializer.PostSerializeDelegate>(AOT_PostSerialize);
            state.Serialize = new PortableFunctionPointer<GhostComponentSerializer.SerializeDelegate>(AOT_Serialize);
            state.CopyFromSnapshot = new PortableFunctionPointer<GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyFromSnapshot);
            state.CopyToSnapshot = new PortableFunctionPointer<GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyToSnapshot);
            state.RestoreFromBackup = new PortableFunctionPointer<GhostComponentSerializer.RestoreFromBackupDelegate>(
                AOT_RestoreFromBackup);
            state.PredictDelta = new PortableFunctionPointer<GhostComponentSerializer.PredictDeltaDelegate>(AOT_PredictDelta);
            state.Deserialize = new PortableFunctionPointer<GhostComponentSerializer.DeserializeDelegate>(AOT_Deserialize);
            state.ReportPredictionErrors =
 new PortableFunctionPointer<GhostComponentSerializer.ReportPredictionErrorsDelegate>(
                AOT_ReportPredictionErrors);
            return true;
        }

        /// <summary>
        /// Explicit interface implementations that forward to the public methods above, so calls
        /// made through the interface and direct calls share one code path.
        /// </summary>
        void IGhostSerializer.CopyToSnapshot(in GhostSerializerState serializerState, IntPtr snapshot, IntPtr component) => CopyToSnapshot(in serializerState, snapshot, component);

        void IGhostSerializer.CopyFromSnapshot(in GhostDeserializerState serializerState, IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, IntPtr snapshotBefore, IntPtr snapshotAfter) => CopyFromSnapshot(in serializerState, component, snapshotInterpolationFactor, snapshotInterpolationFactorRaw, snapshotBefore, snapshotAfter);

        void IGhostSerializer.SerializeCombined(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel) => SerializeCombined(snapshot, baseline, changeMaskData, startOffset, ref writer, compressionModel);

        void IGhostSerializer.SerializeWithPredictedBaseline(IntPtr snapshot, IntPtr baseline0, IntPtr baseline1, IntPtr baseline2, ref GhostDeltaPredictor predictor, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel) => SerializeWithPredictedBaseline(snapshot, baseline0, baseline1, baseline2, ref predictor, changeMaskData, startOffset, ref writer, compressionModel);
        void IGhostSerializer.Serialize(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel) => Serialize(snapshot, baseline, changeMaskData, startOffset, ref writer, compressionModel);

        void IGhostSerializer.Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, IntPtr snapshot, IntPtr baseline) => Deserialize(ref reader, compressionModel, changeMask, startOffset, snapshot, baseline);
    }
}
