/*
 * Replicates the PlayerIdentity component's single Name field, a FixedString128Bytes, through
 * Unity NetCode's ghost snapshot pipeline. On the sending side the component is copied into the
 * Snapshot struct, compared with a baseline snapshot to set one change-mask bit, and Name is
 * written as a packed delta only when that bit is set. On the receiving side the same bit decides
 * whether Name is decoded from the stream or copied from the baseline, and CopyFromSnapshot then
 * writes Name into the component. The public IntPtr methods reinterpret raw memory as typed
 * references and forward to private typed helpers. GetState builds one static State per process
 * whose function pointers lead to the AOT_ entry points. Serialize reads a mask that
 * CalculateChangeMask must already have written, while SerializeCombined computes and stores the
 * mask itself.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.NetCode;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Profiling;
using Game.Modules.Player.Components;
namespace Assembly_CSharp_Generated_Game_Modules_Player_Components
{
    /// <summary>
    /// Burst only compiles static methods marked with BurstCompile, such as the AOT_ entry points
    /// below, when their containing type also carries BurstCompile.
    /// </summary>
    [BurstCompile]
    public struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer : IGhostSerializer
    {
        /// <summary>
        /// Per-entity snapshot layout for PlayerIdentity. SizeInSnapshot and the State's
        /// SnapshotSize both come from this struct's size, so any new field changes the snapshot
        /// size. That field must then also be handled in every copy, compare, serialize and
        /// deserialize helper.
        /// </summary>
        internal struct Snapshot
        {
            /// <summary>
            /// Uses the same FixedString128Bytes type as the component, so copies in either
            /// direction are plain value assignments with no quantization or conversion.
            /// </summary>
            public FixedString128Bytes Name;
        }
        /// <summary>
        /// One bit per replicated field, and bit 0 is Name. Adding a field means raising this count
        /// and adding matching bit offsets in CalculateChangeMaskGenerated, SerializeGenerated,
        /// SerializeCombinedGenerated and DeserializeGenerated.
        /// </summary>
        private const int ChangeMaskBits = 1;
        /// <summary>
        /// NetCode uses this width to reserve this component's bits within each entity's
        /// change-mask buffer.
        /// </summary>
        public int ChangeMaskSizeInBits => ChangeMaskBits;
        public bool HasGhostFields => true;
        /// <summary>
        /// Computed from the struct layout with UnsafeUtility.SizeOf, so it stays correct if the
        /// Snapshot fields change.
        /// </summary>
        public int SizeInSnapshot => UnsafeUtility.SizeOf<Snapshot>();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyToSnapshotGenerated(in GhostSerializerState serializerState, ref Snapshot snapshot, ref PlayerIdentity component)
        {
            // Name is stored verbatim. Nothing is quantized, so the snapshot holds exactly the
            // component's value.
            snapshot.Name                            = component.Name                           ;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CopyFromSnapshotGenerated(in GhostDeserializerState deserializerState, ref PlayerIdentity component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, ref Snapshot snapshotBefore, ref Snapshot snapshotAfter)
        {
            // Only snapshotBefore is read, and both interpolation factors and snapshotAfter are
            // ignored. Name therefore jumps to the earlier snapshot's value instead of blending,
            // since a string has no meaningful midpoint.
            component.Name                             = snapshotBefore.Name                           ;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void RestoreFromBackupGenerated(ref PlayerIdentity component, ref PlayerIdentity backup)
        {
// Rolls the predicted component back to its backup copy. Name is the only field, so this restores
// the whole replicated state.
component.Name                             = backup.Name                           ;
        }

        /// <summary>
        /// Empty because no field is delta-predicted. The baseline handed to
        /// SerializeCombinedGenerated from SerializeWithPredictedBaseline therefore equals
        /// baseline0 unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void PredictDeltaGenerated(ref Snapshot snapshot, ref Snapshot baseline1, ref Snapshot baseline2, ref GhostDeltaPredictor predictor)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void CalculateChangeMaskGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] System.IntPtr changeMaskData, int startOffset)
        {
            // Starts at zero so the mask is defined even if no comparison sets a bit.
            uint changeMask = (uint) 0;
            // FixedString Equals compares content. For example, snapshot "Ann" against baseline
            // "Ann" gives mask 0, while "Ann" against "Bob" gives mask 1.
            changeMask = (uint) ((!snapshot.Name                            .Equals(     baseline.Name                           )) ? 1 : 0);
            // Stores one bit at startOffset, which is this component's first bit within the mask
            // buffer shared by the entity's components.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset + 0, 1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Reads back the bit that CalculateChangeMask stored for this same snapshot and
            // baseline pair. If that step was skipped, the bit is stale and the stream no longer
            // matches the data.
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset + 0, ChangeMaskBits);
            // When Name is unchanged nothing is written, and the reader relies on the same mask
            // bit to skip reading it.
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedFixedString128Delta(snapshot.Name                           , baseline.Name                          , compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void SerializeCombinedGenerated(ref Snapshot snapshot, ref Snapshot baseline, [NoAlias] System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Unlike SerializeGenerated, the mask is computed here from the current snapshot and
            // baseline, so no earlier CalculateChangeMask call is needed.
            uint changeMask = (uint) 0;
            // Same test as CalculateChangeMaskGenerated: the bit is 1 exactly when Name differs
            // from the baseline.
            changeMask = (uint) ((!snapshot.Name                            .Equals(     baseline.Name                           )) ? 1 : 0);
            // The delta is written against baseline.Name, so the reader must decode it against the
            // same baseline.
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedFixedString128Delta(snapshot.Name                           , baseline.Name                          , compressionModel);
            // The bit goes into the separate mask buffer rather than the stream, so writing it
            // after the data does not change the stream layout.
            GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset + 0, 1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void DeserializeGenerated(ref DataStreamReader reader, in StreamCompressionModel compressionModel, System.IntPtr changeMaskData, int startOffset, ref Snapshot snapshot, ref Snapshot baseline)
        {
            // The mask must hold the bits the writer used. A mismatch makes the reader consume the
            // wrong number of stream bits for every field that follows.
            uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset + 0, ChangeMaskBits);
            // Tests bit 0, the Name bit, matching the writer's 1 << 0.
            if ((changeMask & 1) != 0)
            {
                // Decodes the packed delta relative to the same baseline the writer used and casts
                // the result back into the snapshot's string type.
                snapshot.Name                             = (FixedString128Bytes) reader.ReadPackedFixedString128Delta(baseline.Name                          , compressionModel);
            }
            else
            {
                // An unchanged Name is taken from the baseline, so after this call the snapshot
                // always holds a complete value whichever branch ran.
                snapshot.Name                             = baseline.Name                           ;
            }
        }

        /// <summary>
        /// Empty, so no prediction errors are reported for this component.
        /// </summary>
        private static void ReportPredictionErrorsGenerated(in PlayerIdentity component, in PlayerIdentity backup, System.IntPtr errorsList, int errorsCount)
        {
        }

        /// <summary>
        /// Returns zero error names and leaves names untouched. GetState stores this count in
        /// NumPredictionErrors.
        /// </summary>
        internal static int GetPredictionErrorNamesGenerated(ref FixedString512Bytes names)
        {
            return 0;
        }

        /// <summary>
        /// Public entry points take raw pointers from NetCode's buffers and view them as typed
        /// references before calling the typed helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyToSnapshot(in GhostSerializerState serializerState, [NoAlias] System.IntPtr snapshot, [NoAlias,ReadOnly] System.IntPtr component)
        {
            // TypeCast at offset 0 reinterprets each pointer in place. The caller must supply
            // memory laid out as Snapshot and PlayerIdentity respectively, because nothing here
            // checks size or type.
            CopyToSnapshotGenerated(serializerState,
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref GhostComponentSerializer.TypeCast<PlayerIdentity>(component, 0));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyFromSnapshot(in GhostDeserializerState serializerState, [NoAlias] System.IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [NoAlias,ReadOnly] System.IntPtr snapshotBefore, [NoAlias,ReadOnly] System.IntPtr snapshotAfter)
        {
            // Both snapshot pointers are cast and passed even though the typed helper reads only
            // snapshotBefore.
            CopyFromSnapshotGenerated(serializerState,
                ref GhostComponentSerializer.TypeCast<PlayerIdentity>(component, 0), snapshotInterpolationFactor, snapshotInterpolationFactorRaw,
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore, 0), ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter, 0));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CalculateChangeMask([NoAlias,ReadOnly] System.IntPtr snapshot, [NoAlias,ReadOnly] System.IntPtr baseline, [NoAlias] System.IntPtr changeMaskData, int startOffset)
        {
            // Writes this component's bit into changeMaskData, where a later Serialize call for
            // the same pair expects to find it.
            CalculateChangeMaskGenerated(
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0),
                changeMaskData, startOffset);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PredictDelta([NoAlias] System.IntPtr snapshotData, [NoAlias] System.IntPtr baseline1Data, [NoAlias] System.IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // Casts all three snapshot buffers in place, so any prediction would modify
            // snapshotData directly. With the current empty helper the call has no effect.
            ref var snapshot = ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotData, 0);
            ref var baseline1 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data, 0);
            ref var baseline2 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data, 0);

            PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeWithPredictedBaseline([ReadOnly,NoAlias] System.IntPtr snapshot, [ReadOnly,NoAlias] System.IntPtr baseline0, [ReadOnly,NoAlias] System.IntPtr baseline1, [ReadOnly, NoAlias] System.IntPtr baseline2, ref GhostDeltaPredictor predictor, [ReadOnly,NoAlias] System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Assigning the ref result to a plain var copies baseline0, so prediction would work
            // on the local and never change the caller's baseline buffer.
            var baseline = GhostComponentSerializer.TypeCast<Snapshot>(baseline0, 0);
            PredictDeltaGenerated(ref baseline,
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1, 0),
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2, 0),
                ref predictor);

            // Serializes against the local baseline and computes the mask on the way, so no
            // separate CalculateChangeMask pass is needed for this path.
            SerializeCombinedGenerated(
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref baseline,
                changeMaskData, startOffset,
                ref writer, compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SerializeCombined([ReadOnly, NoAlias] System.IntPtr snapshot, [ReadOnly,NoAlias] System.IntPtr baseline, [ReadOnly, NoAlias] System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Computes and stores the mask while writing. Use this when no mask was precomputed.
            SerializeCombinedGenerated(
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0),
                changeMaskData, startOffset,
                ref writer, compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Serialize([ReadOnly, NoAlias] System.IntPtr snapshot, [ReadOnly, NoAlias] System.IntPtr baseline, [ReadOnly, NoAlias] System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Relies on a mask already stored at startOffset by CalculateChangeMask.
            SerializeGenerated(
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0),
                changeMaskData, startOffset,
                ref writer, compressionModel);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, System.IntPtr changeMask, int startOffset, [NoAlias] System.IntPtr snapshot, [ReadOnly, NoAlias] System.IntPtr baseline)
        {
            // Fills the snapshot buffer and reads the baseline buffer. Both must be Snapshot-sized
            // regions.
            DeserializeGenerated(ref reader, compressionModel, changeMask, startOffset,
                ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot, 0),
                ref GhostComponentSerializer.TypeCast<Snapshot>(baseline, 0));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RestoreFromBackup([NoAlias] System.IntPtr component, [NoAlias,ReadOnly] System.IntPtr backup)
        {
            // Restores the component in place from the backup buffer, with both viewed as
            // PlayerIdentity.
            RestoreFromBackupGenerated(
                ref GhostComponentSerializer.TypeCast<PlayerIdentity>(component, 0),
                ref GhostComponentSerializer.TypeCast<PlayerIdentity>(backup, 0));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ReportPredictionErrors([NoAlias,ReadOnly] System.IntPtr component, [NoAlias,ReadOnly] System.IntPtr backup, System.IntPtr errorsList, int errorsCount)
        {
            // Casts both buffers and forwards to an empty helper, so no errors are written to
            // errorsList.
            ReportPredictionErrorsGenerated(
                GhostComponentSerializer.TypeCast<PlayerIdentity>(component, 0),
                GhostComponentSerializer.TypeCast<PlayerIdentity>(backup, 0), errorsList, errorsCount);
        }

        /// <summary>
        /// The explicit interface implementations forward to the public methods, so calls through
        /// IGhostSerializer and direct calls run the same code.
        /// </summary>
        void IGhostSerializer.CopyToSnapshot(in GhostSerializerState serializerState, System.IntPtr snapshot, System.IntPtr component)
        {
            CopyToSnapshot(serializerState, snapshot, component);
        }

        void IGhostSerializer.CopyFromSnapshot(in GhostDeserializerState serializerState, System.IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, System.IntPtr snapshotBefore, System.IntPtr snapshotAfter)
        {
            CopyFromSnapshot(serializerState, component, snapshotInterpolationFactor, snapshotInterpolationFactorRaw, snapshotBefore, snapshotAfter);
        }

        void IGhostSerializer.SerializeCombined(System.IntPtr snapshot, System.IntPtr baseline, System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            // Passes compressionModel by in, matching the helper's signature, so the model is not
            // copied at this step.
            SerializeCombined(snapshot, baseline, changeMaskData, startOffset, ref writer, in compressionModel);
        }

        void IGhostSerializer.SerializeWithPredictedBaseline(System.IntPtr snapshot, System.IntPtr baseline0, System.IntPtr baseline1, System.IntPtr baseline2, ref GhostDeltaPredictor predictor, System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            SerializeWithPredictedBaseline(snapshot, baseline0, baseline1, baseline2, ref predictor, changeMaskData, startOffset, ref writer, in compressionModel);
        }

        void IGhostSerializer.Serialize(System.IntPtr snapshot, System.IntPtr baseline, System.IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
            Serialize(snapshot, baseline, changeMaskData, startOffset, ref writer, in compressionModel);
        }

        void IGhostSerializer.Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, System.IntPtr changeMask, int startOffset, System.IntPtr snapshot, System.IntPtr baseline)
        {
            Deserialize(ref reader, in compressionModel, changeMask, startOffset, snapshot, baseline);
        }

        /// <summary>
        /// Static, so it is shared by every world in the process. It only becomes true once
        /// SetupFunctionPointers succeeds.
        /// </summary>
        static bool s_StateInitialized;
        /// <summary>
        /// Cached state returned on every call after the first successful build.
        /// </summary>
        static GhostComponentSerializer.State s_State;
        /// <summary>
        /// Builds the serializer description on first use and caches it. If the world is not a
        /// server, client or thin client, the flag stays false, so the state is rebuilt on each
        /// call and returned without function pointers.
        /// </summary>
        internal static GhostComponentSerializer.State GetState(ref SystemState state)
        {
            if(!s_StateInitialized)
            {
                // Sizes come from UnsafeUtility.SizeOf, so they follow the struct layouts.
                // PrefabType All and SendMask AllClients let the component appear on every ghost
                // prefab type and be sent to all clients. The final hash is FNV-1a 64 of the
                // component type's full name.
                s_State = new GhostComponentSerializer.State
                {
                    GhostFieldsHash = 0x287F9E0C74A600F7,
                    ComponentType = ComponentType.ReadWrite<PlayerIdentity>(),
                    ComponentSize = UnsafeUtility.SizeOf<PlayerIdentity>(),
                    SnapshotSize = UnsafeUtility.SizeOf<Snapshot>(),
                    ChangeMaskBits = ChangeMaskBits,
                    PrefabType = GhostPrefabType.All,
                    SendMask = GhostSendType.AllClients,
                    SendToOwner = SendToOwnerType.All,
                    VariantHash = 0x215FB51F6840C6AE,
                    SerializationStrategyIndex = -1,
                    SerializesEnabledBit = 0,
                    ProfilerMarker = new ProfilerMarker("Game.Modules.Player.Components.PlayerIdentity"),
                    VariantTypeFullNameHash = Unity.Entities.TypeHash.FNV1A64($"{typeof(PlayerIdentity).FullName}"),
                };
                // SizeOf reports at least one byte even for an empty struct, so a zero-sized
                // component type is forced to size 0 here.
                if (s_State.ComponentType.IsZeroSized)
                    s_State.ComponentSize = 0;
                // The marker named after the component wraps the whole setup and the second marker
                // is nested inside it. Each End must therefore run in reverse order of its Begin.
                s_State.ProfilerMarker.Begin();
                var markerGen = new ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentity");
                markerGen.Begin();
                // Uses |= so the flag is only ever raised, and only when the function pointers
                // were actually assigned.
                s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);
                // Stores zero, since GetPredictionErrorNamesGenerated reports no error names.
                s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);
                markerGen.End();
                s_State.ProfilerMarker.End();
            }
            return s_State;
        }

        /// <summary>
        /// Assigns the delegate pointers only for worlds flagged as GameServer, GameClient or
        /// GameThinClient. For any other world it returns false before touching the state, which
        /// leaves GetState's flag unset.
        /// </summary>
        private static bool SetupFunctionPointers(ref GhostComponentSerializer.State state, ref SystemState systemState)
        {
            // The empty branches act only as filters, letting each accepted world type fall
            // through to the assignments below.
            if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameServer) == WorldFlags.GameServer) { }
            else if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameClient) == WorldFlags.GameClient) { }
            else if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameThinClient) == WorldFlags.GameThinClient) { }
            else
                return false;
            // Each pointer targets a static Burst-compiled AOT_ method. MonoPInvokeCallback marks
            // those methods as callable through a native pointer under ahead-of-time compilation.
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
        /// DisableDirectCall stops Burst from redirecting ordinary managed calls to the compiled
        /// code. This method is reached through the function pointer stored in the State.
        /// </summary>
        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PostSerializeDelegate))]
        private static void AOT_PostSerialize(System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, System.IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, System.IntPtr entityStartBit)
        {
            // Batch work goes to ComponentSerializationHelper with this struct as its serializer
            // type argument. A default instance is enough because the struct has no instance
            // fields.
            ComponentSerializationHelper<PlayerIdentity, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer>.PostSerializeComponents(default, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.SerializeDelegate))]
        private static void AOT_Serialize([NoAlias] System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, System.IntPtr componentData, int count, System.IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, System.IntPtr entityStartBit)
        {
            // Serializes count entities whose snapshots are snapshotStride bytes apart, with this
            // component at snapshotOffset within each one.
            ComponentSerializationHelper<PlayerIdentity, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer>.SerializeComponents(default, stateData, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, compressionModel, entityStartBit);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyToSnapshot(System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, System.IntPtr componentData, int componentStride, int count)
        {
            // Copies count components, spaced componentStride bytes apart, into snapshot slots
            // spaced snapshotStride apart at snapshotOffset.
            ComponentSerializationHelper<PlayerIdentity, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer>.CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyFromSnapshot(System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, System.IntPtr componentData, int componentStride, int count)
        {
            // The reverse of AOT_CopyToSnapshot, writing snapshot data back into count components.
            ComponentSerializationHelper<PlayerIdentity, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer>.CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count, default);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.RestoreFromBackupDelegate))]
        private static void AOT_RestoreFromBackup(System.IntPtr componentData, System.IntPtr backupData)
        {
            // A fresh instance costs nothing here because the struct is stateless and every method
            // works only on the pointers passed in.
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer().RestoreFromBackup(componentData, backupData);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PredictDeltaDelegate))]
        private static void AOT_PredictDelta(System.IntPtr snapshotData, System.IntPtr baseline1Data, System.IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
        {
            // Casts the buffers and reaches the empty PredictDeltaGenerated, so it has no effect
            // on the snapshot.
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer().PredictDelta(snapshotData, baseline1Data, baseline2Data, ref predictor);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.DeserializeDelegate))]
        private static void AOT_Deserialize(System.IntPtr snapshotData, System.IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, System.IntPtr changeMaskData, int startOffset)
        {
            // The delegate lists snapshot and baseline before the reader, so they are reordered
            // here to fit Deserialize's parameter order.
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer().Deserialize(ref reader, compressionModel, changeMaskData, startOffset, snapshotData, baselineData);
        }

        [BurstCompile(DisableDirectCall = true)]
        [AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        private static void AOT_ReportPredictionErrors(System.IntPtr componentData, System.IntPtr backupData, System.IntPtr errorsList, int errorsCount)
        {
            // Ends in the empty error report, so errorsList is left unchanged.
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerIdentityGhostComponentSerializer().ReportPredictionErrors(componentData, backupData, errorsList, errorsCount);
        }
    }
}
