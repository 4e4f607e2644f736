/*
 * Replicates a three-channel color component (bytes r, g and b) through the netcode ghost system.
 * Each channel is widened into a uint field of a Snapshot, delta-encoded against baseline
 * snapshots on send, and narrowed back into the component on receive. GetState lazily builds one
 * static descriptor and registers Burst-compiled static entry points as function pointers; each
 * entry point builds a default instance and forwards to instance methods, which cast raw pointers
 * and call the private generated helpers. One change-mask bit covers the whole component, so a
 * change in any channel sends all three, and the prediction error slots follow the r, g, b order
 * of the names list.
 */
namespace Assembly_CSharp_Generated_Game_Modules_Player_Components {
    [Unity.Burst.BurstCompileAttribute]
    public struct Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer : Unity.NetCode.IGhostSerializer {
        /// <summary>
        /// One bit for the whole component; GetState, ChangeMaskSizeInBits, the mask helpers and
        /// the serialize/deserialize pairs all assume exactly this width, so they must change
        /// together.
        /// </summary>
        private const int ChangeMaskBits = 1;

        /// <summary>
        /// Wire-side copy of the component: each byte channel is held as a uint so the packed uint
        /// delta writer and reader and the int delta predictor can work on it directly; its size
        /// becomes SnapshotSize and SizeInSnapshot.
        /// </summary>
        internal struct Snapshot
        {
            
            /// <summary>
            /// The field order r, g, b is the order in which channels are written, read, predicted
            /// and reported everywhere below.
            /// </summary>
            public uint Value_r;
            public uint Value_g;
            public uint Value_b;
        }

        /// <summary>
        /// Stays false until SetupFunctionPointers succeeds, so GetState keeps rebuilding the
        /// descriptor on each call until a world with suitable flags asks for it.
        /// </summary>
        private static bool s_StateInitialized;
        private static Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.State s_State;
        /// <summary>
        /// Builds the shared descriptor on first successful use and returns the cached one
        /// afterwards; the SystemState is needed only to check world flags while the function
        /// pointers are registered.
        /// </summary>
        internal static Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.State GetState(ref Unity.Entities.SystemState state)
        {
            // When setup failed earlier, every field is rebuilt here from scratch rather than
            // reusing a half-filled descriptor.
            if (!s_StateInitialized)
            {
                s_State = new Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.State
                {
                    GhostFieldsHash = 5384034970973293009UL,
                    ComponentType = Unity.Entities.ComponentType.ReadWrite<Game.Modules.Player.Components.PlayerPaintingColor>(),
                    ComponentSize = Unity.Collections.LowLevel.Unsafe.UnsafeUtility.SizeOf<Game.Modules.Player.Components.PlayerPaintingColor>(),
                    SnapshotSize = Unity.Collections.LowLevel.Unsafe.UnsafeUtility.SizeOf<Snapshot>(),
                    ChangeMaskBits = 1,
                    PrefabType = Unity.NetCode.GhostPrefabType.All,
                    SendMask = Unity.NetCode.GhostSendType.AllClients|Unity.NetCode.GhostSendType.OnlyPredictedClients,
                    SendToOwner = Unity.NetCode.SendToOwnerType.All,
                    VariantHash = 4779941902632577428UL,
                    SerializationStrategyIndex = -1,
                    SerializesEnabledBit = 0,
                    ProfilerMarker = new Unity.Profiling.ProfilerMarker("Game.Modules.Player.Components.PlayerPaintingColor"),
                    VariantTypeFullNameHash = Unity.Entities.TypeHash.FNV1A64("Game.Modules.Player.Components.PlayerPaintingColor"),
                };
                // A zero-sized component type has no data to copy, so its reported size is forced
                // to 0 even if SizeOf gave a non-zero value.
                if (s_State.ComponentType.IsZeroSized)
                    s_State.ComponentSize = 0;

                // The outer marker times the whole setup; the inner marker below times only the
                // pointer registration and name building, and they end in reverse order.
                s_State.ProfilerMarker.Begin();

                var assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorProfilerMarker = new Unity.Profiling.ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColor");
                assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorProfilerMarker.Begin();
                // The |= keeps the flag true once it is set; a false return leaves it false so the
                // next GetState call retries the setup.
                s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);

                // Appends ".Value.r,.Value.g,.Value.b" to the descriptor's names and stores the
                // count 3, which must match the three error slots filled by
                // ReportPredictionErrorsGenerated.
                s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);

                assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorProfilerMarker.End();

                s_State.ProfilerMarker.End();
            }
            return s_State;
        }
        /// <summary>
        /// Fills every delegate slot of the descriptor with a Burst entry point, but only for
        /// worlds whose flags contain one of three required bit combinations; otherwise it leaves
        /// the slots untouched and reports failure.
        /// </summary>
        private static bool SetupFunctionPointers(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.State state, ref Unity.Entities.SystemState systemState)
        {
            var worldFlags = (int)systemState.WorldUnmanaged.Flags;
            // Each test needs all bits of its mask present, not just any one of them; if none of
            // the three masks fully matches, no pointers are set and false is returned.
            if ((worldFlags & 257) != 257 && (worldFlags & 513) != 513 && (worldFlags & 1025) != 1025)
                return false;
            // Each slot wraps a static AOT_ method so native and Burst code can call back into
            // this serializer without a managed delegate instance.
            state.PostSerialize = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.PostSerializeDelegate>(AOT_PostSerialize);
            state.Serialize = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.SerializeDelegate>(AOT_Serialize);
            state.CopyFromSnapshot = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyFromSnapshot);
            state.CopyToSnapshot = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToFromSnapshotDelegate>(AOT_CopyToSnapshot);
            state.RestoreFromBackup = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.RestoreFromBackupDelegate>(AOT_RestoreFromBackup);
            state.PredictDelta = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.PredictDeltaDelegate>(AOT_PredictDelta);
            state.Deserialize = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.DeserializeDelegate>(AOT_Deserialize);
            state.ReportPredictionErrors = new Unity.NetCode.PortableFunctionPointer<Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.ReportPredictionErrorsDelegate>(AOT_ReportPredictionErrors);
            return true;
        }
        /// <summary>
        /// Reported to the netcode runtime and must equal ChangeMaskBits in the descriptor, since
        /// both size the per-entity change-mask space.
        /// </summary>
        public int ChangeMaskSizeInBits => ChangeMaskBits;
        /// <summary>
        /// True because the component has replicated fields (the three color channels), so the
        /// serialize paths below are used.
        /// </summary>
        public bool HasGhostFields => true;
        /// <summary>
        /// Same value as SnapshotSize in GetState; both come from the Snapshot layout.
        /// </summary>
        public int SizeInSnapshot => Unity.Collections.LowLevel.Unsafe.UnsafeUtility.SizeOf<Snapshot>();

        /// <summary>
        /// Static entry points marked for Burst with direct calls disabled and as P/Invoke
        /// callbacks so they can be stored as PortableFunctionPointers; each one only forwards.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.PostSerializeDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_PostSerialize(System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, int count, System.IntPtr baselines, ref Unity.Collections.DataStreamWriter writer, ref Unity.Collections.StreamCompressionModel compressionModel, System.IntPtr entityStartBit)
        {
            // The generic helper drives the batch of count entities and calls back into a fresh
            // default instance of this struct, which is stateless, for per-entity work.
            Unity.NetCode.ComponentSerializationHelper<
            Game.Modules.Player.Components.PlayerPaintingColor,
            Snapshot,
            Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer>
            .PostSerializeComponents(new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer(), snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit);
        }

        /// <summary>
        /// Serializes a batch of entities: the helper walks the snapshots and baselines and uses
        /// the instance's change-mask and serialize methods to write each entity into the stream.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.SerializeDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static unsafe void AOT_Serialize([Unity.Burst.NoAlias] System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, int maskOffsetInBits, System.IntPtr componentData, int count, System.IntPtr baselines, ref Unity.Collections.DataStreamWriter writer, ref Unity.Collections.StreamCompressionModel compressionModel, System.IntPtr entityStartBit)
        {
            // compressionModel is passed by value here while PostSerialize passes it by ref,
            // matching the two helper signatures.
            Unity.NetCode.ComponentSerializationHelper<
                Game.Modules.Player.Components.PlayerPaintingColor,
                Snapshot,
                Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer>
                .SerializeComponents(new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer(), stateData, snapshotData, snapshotOffset, snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, compressionModel, entityStartBit);
        }

        /// <summary>
        /// Called on the sending side to fill count snapshots from count components, stepping by
        /// snapshotStride and componentStride per entity.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_CopyToSnapshot(System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, System.IntPtr componentData, int componentStride, int count)
        {
            // The helper casts each slot and reaches CopyToSnapshotGenerated through the
            // instance's CopyToSnapshot.
            Unity.NetCode.ComponentSerializationHelper<
                Game.Modules.Player.Components.PlayerPaintingColor,
                Snapshot,
                Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer>
                    .CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count,
                        new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer());
        }

        /// <summary>
        /// Called on the receiving side to write snapshot values into count components; it reaches
        /// CopyFromSnapshotGenerated through the instance.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_CopyFromSnapshot(System.IntPtr stateData, System.IntPtr snapshotData, int snapshotOffset, int snapshotStride, System.IntPtr componentData, int componentStride, int count)
        {
            Unity.NetCode.ComponentSerializationHelper<
                Game.Modules.Player.Components.PlayerPaintingColor,
                Snapshot,
                Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer>
                    .CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride, componentData, componentStride, count,
                        new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer());
        }

        /// <summary>
        /// Widens each byte channel into its uint field; serializerState is not used by this
        /// component.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void CopyToSnapshotGenerated(in Unity.NetCode.GhostSerializerState serializerState, ref Snapshot snapshot, ref Game.Modules.Player.Components.PlayerPaintingColor component)
        {
            snapshot.Value_r = component.Value.r;
            snapshot.Value_g = component.Value.g;
            snapshot.Value_b = component.Value.b;
        }

        /// <summary>
        /// Takes every channel from snapshotBefore only; snapshotAfter and both interpolation
        /// factors are ignored, so the color switches at once with no blending between snapshots.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void CopyFromSnapshotGenerated(in Unity.NetCode.GhostDeserializerState deserializerState, ref Game.Modules.Player.Components.PlayerPaintingColor component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, ref Snapshot snapshotBefore, ref Snapshot snapshotAfter)
        {
            // The casts keep only the low 8 bits; values that started as bytes in
            // CopyToSnapshotGenerated come back unchanged, for example 200 stays 200.
            component.Value.r = (byte)snapshotBefore.Value_r;
            component.Value.g = (byte)snapshotBefore.Value_g;
            component.Value.b = (byte)snapshotBefore.Value_b;
        }

        /// <summary>
        /// Copies the three channels from the backup into the live component, putting back the
        /// stored color before prediction runs again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void RestoreFromBackupGenerated(ref Game.Modules.Player.Components.PlayerPaintingColor component, ref Game.Modules.Player.Components.PlayerPaintingColor backup)
        {
            component.Value.r = backup.Value.r;
            component.Value.g = backup.Value.g;
            component.Value.b = backup.Value.b;
        }

        /// <summary>
        /// Entry point for the rollback restore; it forwards raw pointers to the instance
        /// RestoreFromBackup.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.RestoreFromBackupDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_RestoreFromBackup(System.IntPtr componentData, System.IntPtr backupData)
        {
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer().RestoreFromBackup(componentData, backupData);
        }

        /// <summary>
        /// Replaces each channel in place with the predictor's estimate built from it and two older
        /// baselines; the uint-to-int casts let the int predictor handle channel values, and the
        /// result is cast back to uint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void PredictDeltaGenerated(ref Snapshot snapshot, ref Snapshot baseline1, ref Snapshot baseline2, ref Unity.NetCode.GhostDeltaPredictor predictor)
        {
            // Reads and writes snapshot in one call, so the channel's previous value is an input
            // and its predicted value the output.
            snapshot.Value_r = (uint)predictor.PredictInt((int)snapshot.Value_r, (int)baseline1.Value_r, (int)baseline2.Value_r);
            snapshot.Value_g = (uint)predictor.PredictInt((int)snapshot.Value_g, (int)baseline1.Value_g, (int)baseline2.Value_g);
            snapshot.Value_b = (uint)predictor.PredictInt((int)snapshot.Value_b, (int)baseline1.Value_b, (int)baseline2.Value_b);
        }

        /// <summary>
        /// Entry point for delta prediction; it casts the three pointers to Snapshot references and
        /// runs the shared prediction helper on them in place.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.PredictDeltaDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_PredictDelta(System.IntPtr snapshotData, System.IntPtr baseline1Data, System.IntPtr baseline2Data, ref Unity.NetCode.GhostDeltaPredictor predictor)
        {
            ref var snapshot = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshotData);
            ref var baseline1 = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data);
            ref var baseline2 = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data);

            PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
        }

        /// <summary>
        /// Compares the snapshot with its baseline and stores one bit at startOffset in the shared
        /// mask buffer, which Serialize and Deserialize read later.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void CalculateChangeMaskGenerated(ref Snapshot snapshot, ref Snapshot baseline, [Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset)
        {
            // All three comparisons set the same bit 0, so the mask is 1 when any channel differs:
            // snapshot (10,20,30) against baseline (10,20,31) gives 1, and identical snapshots
            // give 0.
            uint changeMask = (0u
                | ((snapshot.Value_r != baseline.Value_r) ? 1u<<0 : 0) //Value.r
                | ((snapshot.Value_g != baseline.Value_g) ? 1u<<0 : 0) //Value.g
                | ((snapshot.Value_b != baseline.Value_b) ? 1u<<0 : 0) //Value.b
            );
            // Writes only one bit, matching ChangeMaskBits, so the mask bits of neighbouring
            // components are left alone.
            Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, 1);
        }

        /// <summary>
        /// Writes channels using a mask that CalculateChangeMask already stored; it writes nothing
        /// when the bit is clear and r, g and b deltas when it is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void SerializeGenerated(ref Snapshot snapshot, ref Snapshot baseline, [Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset, ref Unity.Collections.DataStreamWriter writer, in Unity.Collections.StreamCompressionModel compressionModel)
        {
            // Reads the one bit at startOffset; the reader must find the same bit at the same
            // offset in DeserializeGenerated or the stream falls out of step.
            uint changeMask = Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, 1);
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_r, baseline.Value_r, compressionModel);
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_g, baseline.Value_g, compressionModel);
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_b, baseline.Value_b, compressionModel);
        }

        /// <summary>
        /// Does the work of CalculateChangeMaskGenerated and SerializeGenerated in one pass: it
        /// computes the mask, writes the channel deltas, then stores the mask.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void SerializeCombinedGenerated(ref Snapshot snapshot, ref Snapshot baseline, [Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset, ref Unity.Collections.DataStreamWriter writer, in Unity.Collections.StreamCompressionModel compressionModel)
        {
            // Same single-bit rule as the change-mask helper: one differing channel is enough to
            // send all three.
            uint changeMask = (0u
                | ((snapshot.Value_r != baseline.Value_r) ? 1u<<0 : 0u) //Value.r
                | ((snapshot.Value_g != baseline.Value_g) ? 1u<<0 : 0u) //Value.g
                | ((snapshot.Value_b != baseline.Value_b) ? 1u<<0 : 0u) //Value.b
            );
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_r, baseline.Value_r, compressionModel);
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_g, baseline.Value_g, compressionModel);
            if ((changeMask & (1 << 0)) != 0)
                writer.WritePackedUIntDelta(snapshot.Value_b, baseline.Value_b, compressionModel);
            // The mask is stored after the channel data is written, but it goes to its own mask
            // buffer, so the written stream order is unaffected.
            Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, 1);
        }

        /// <summary>
        /// Receive entry point; it forwards to the instance Deserialize with the snapshot and
        /// baseline pointers in the order that method expects.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.DeserializeDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_Deserialize(System.IntPtr snapshotData, System.IntPtr baselineData, ref Unity.Collections.DataStreamReader reader, ref Unity.Collections.StreamCompressionModel compressionModel, System.IntPtr changeMaskData, int startOffset)
        {
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer().Deserialize(ref reader, compressionModel, changeMaskData, startOffset, snapshotData, baselineData);
        }

        /// <summary>
        /// Mirror of the serialize helpers: it must read the channels in the same r, g, b order and
        /// under the same bit for the stream to decode correctly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void DeserializeGenerated(ref Unity.Collections.DataStreamReader reader, in Unity.Collections.StreamCompressionModel compressionModel, System.IntPtr changeMaskData, int startOffset, ref Snapshot snapshot, ref Snapshot baseline)
        {
            // The mask was filled by the caller from the stream before this runs; only the one bit
            // at startOffset is read.
            uint changeMask = Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, 1);
            // When the bit is set, each channel is rebuilt from its delta against the baseline
            // value; when clear, all three are copied straight from the baseline, so the snapshot
            // is always fully filled.
            if ((changeMask & (1 << 0)) != 0)
                snapshot.Value_r = reader.ReadPackedUIntDelta(baseline.Value_r, compressionModel);
            else
                snapshot.Value_r = baseline.Value_r;
            if ((changeMask & (1 << 0)) != 0)
                snapshot.Value_g = reader.ReadPackedUIntDelta(baseline.Value_g, compressionModel);
            else
                snapshot.Value_g = baseline.Value_g;
            if ((changeMask & (1 << 0)) != 0)
                snapshot.Value_b = reader.ReadPackedUIntDelta(baseline.Value_b, compressionModel);
            else
                snapshot.Value_b = baseline.Value_b;
        }

        /// <summary>
        /// Adds the difference between the predicted component and its backup into the running
        /// maximum error per channel; slots 0, 1 and 2 match the names built by
        /// GetPredictionErrorNamesGenerated.
        /// </summary>
        private static void ReportPredictionErrorsGenerated(in Game.Modules.Player.Components.PlayerPaintingColor component, in Game.Modules.Player.Components.PlayerPaintingColor backup, System.IntPtr errorsList, int errorsCount)
        {
            // Wraps the raw buffer as a list of errorsCount floats; indexes 0 to 2 are written, so
            // the buffer is expected to hold at least those three slots.
            var errors = Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.ConvertToUnsafeList(errorsList,errorsCount);
            int i = 0;
            // The byte values are promoted to int before subtracting, and the ternary subtracts
            // the smaller from the larger, so no value wraps: r 200 against backup 180 gives 20,
            // and a stored error of 5 becomes 20.
            errors[i] = Unity.Mathematics.math.max(errors[i], (float)(component.Value.r>backup.Value.r? (component.Value.r - backup.Value.r) : (backup.Value.r - component.Value.r)));
            ++i;
            errors[i] = Unity.Mathematics.math.max(errors[i], (float)(component.Value.g>backup.Value.g? (component.Value.g - backup.Value.g) : (backup.Value.g - component.Value.g)));
            ++i;
            errors[i] = Unity.Mathematics.math.max(errors[i], (float)(component.Value.b>backup.Value.b? (component.Value.b - backup.Value.b) : (backup.Value.b - component.Value.b)));
            ++i;
        }

        [AOT.MonoPInvokeCallback(typeof(Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        [Unity.Burst.BurstCompile(DisableDirectCall = true)]
        private static void AOT_ReportPredictionErrors(System.IntPtr componentData, System.IntPtr backupData, System.IntPtr errorsList, int errorsCount)
        {
            new Assembly_CSharp_Generated_Game_Modules_Player_Components_PlayerPaintingColorGhostComponentSerializer().ReportPredictionErrors(componentData, backupData, errorsList, errorsCount);
        }


        /// <summary>
        /// Appends the error names in slot order, separating them with commas, and returns how many
        /// were added; i starts at 0, so no comma comes before the first name.
        /// </summary>
        internal static int GetPredictionErrorNamesGenerated(ref Unity.Collections.FixedString512Bytes names)
        {
            int i = 0;
            // The comma check uses the local counter, not the length of names, so text already in
            // names is followed directly by ".Value.r".
            if(i!=0) names.Append(new Unity.Collections.FixedString32Bytes(","));
            names.Append((Unity.Collections.FixedString512Bytes)".Value.r");
            ++i;
            if(i!=0) names.Append(new Unity.Collections.FixedString32Bytes(","));
            names.Append((Unity.Collections.FixedString512Bytes)".Value.g");
            ++i;
            if(i!=0) names.Append(new Unity.Collections.FixedString32Bytes(","));
            names.Append((Unity.Collections.FixedString512Bytes)".Value.b");
            ++i;
            // Returns 3, which GetState stores as the number of prediction errors.
            return i;
        }

        /// <summary>
        /// Instance form used by the batch helper; it casts the raw pointers to Snapshot and the
        /// component and copies the channels in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void CopyToSnapshot(in Unity.NetCode.GhostSerializerState serializerState, [Unity.Burst.NoAlias] System.IntPtr snapshot, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr component)
        {
            CopyToSnapshotGenerated(in serializerState, ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(component));
        }

        /// <summary>
        /// Casts the component and both snapshots, then applies the before snapshot; snapshotAfter
        /// is cast but not read by the helper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void CopyFromSnapshot(in Unity.NetCode.GhostDeserializerState serializerState, [Unity.Burst.NoAlias] System.IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr snapshotBefore, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr snapshotAfter)
        {
            CopyFromSnapshotGenerated(in serializerState, ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(component), snapshotInterpolationFactor, snapshotInterpolationFactorRaw, ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter));
        }

        /// <summary>
        /// Casts both pointers to Snapshot and stores the one-bit change flag for this entity.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void CalculateChangeMask([Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr snapshot, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr baseline, [Unity.Burst.NoAlias] System.IntPtr changeMaskData, int startOffset)
        {
            CalculateChangeMaskGenerated(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset);
        }

        /// <summary>
        /// Instance form of AOT_PredictDelta; it predicts the snapshot in place from the two
        /// baselines.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void PredictDelta([Unity.Burst.NoAlias] System.IntPtr snapshotData, [Unity.Burst.NoAlias] System.IntPtr baseline1Data, [Unity.Burst.NoAlias] System.IntPtr baseline2Data, ref Unity.NetCode.GhostDeltaPredictor predictor)
        {
            ref var snapshot = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshotData);
            ref var baseline1 = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data);
            ref var baseline2 = ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data);
            PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
        }

        /// <summary>
        /// Sends against a predicted baseline instead of the stored one, so a steadily changing
        /// channel can cost less to encode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void SerializeWithPredictedBaseline([Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr snapshot, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias] System.IntPtr baseline0, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias] System.IntPtr baseline1, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias] System.IntPtr baseline2, ref Unity.NetCode.GhostDeltaPredictor predictor,[Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset, ref Unity.Collections.DataStreamWriter writer, in Unity.Collections.StreamCompressionModel compressionModel)
        {
            // The assignment copies baseline0 into a local value, so the prediction below changes
            // only this copy and never the shared baseline buffer.
            var baseline = Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline0);
            // baseline0's values act as the starting point and baseline1 and baseline2 as history;
            // the predicted result stays in the local copy.
            PredictDeltaGenerated(ref baseline, ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline1), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline2), ref predictor);
            // The combined path recomputes the change bit against the predicted baseline, since a
            // mask built against baseline0 would not match it.
            SerializeCombinedGenerated(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref baseline, changeMaskData, startOffset, ref writer, compressionModel);
        }
        /// <summary>
        /// Used when no separate mask pass ran: it computes the change bit, writes the data and
        /// stores the bit in one call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void SerializeCombined([Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr snapshot, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr baseline, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset, ref Unity.Collections.DataStreamWriter writer, in Unity.Collections.StreamCompressionModel compressionModel)
        {
            SerializeCombinedGenerated(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, compressionModel);
        }

        /// <summary>
        /// Used after CalculateChangeMask has stored the bit for the same snapshot and baseline; it
        /// only reads that bit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void Serialize([Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr snapshot, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr baseline, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias]System.IntPtr changeMaskData, int startOffset, ref Unity.Collections.DataStreamWriter writer, in Unity.Collections.StreamCompressionModel compressionModel)
        {
            SerializeGenerated(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, compressionModel);
        }

        /// <summary>
        /// Casts the snapshot and baseline pointers and decodes the channels from the stream into
        /// the snapshot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void Deserialize(ref Unity.Collections.DataStreamReader reader, in Unity.Collections.StreamCompressionModel compressionModel, System.IntPtr changeMask, int startOffset, [Unity.Burst.NoAlias] System.IntPtr snapshot, [Unity.Collections.ReadOnly][Unity.Burst.NoAlias] System.IntPtr baseline)
        {
            DeserializeGenerated(ref reader, compressionModel, changeMask, startOffset, ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Snapshot>(baseline));
        }

        /// <summary>
        /// Casts both pointers to the component type and copies the backup color into the live
        /// component.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void RestoreFromBackup([Unity.Burst.NoAlias] System.IntPtr component, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr backup)
        {
            RestoreFromBackupGenerated(ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(component), ref Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(backup));
        }

        /// <summary>
        /// Casts the component and backup and folds their per-channel differences into the errors
        /// buffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public void ReportPredictionErrors([Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr component, [Unity.Burst.NoAlias][Unity.Collections.ReadOnly] System.IntPtr backup, System.IntPtr errorsList, int errorsCount)
        {
            ReportPredictionErrorsGenerated(in Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(component), in Unity.NetCode.LowLevel.Unsafe.GhostComponentSerializer.TypeCast<Game.Modules.Player.Components.PlayerPaintingColor>(backup), errorsList, errorsCount);
        }
    }
}
