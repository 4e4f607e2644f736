/*
 * Converts a FreeFlyState component (look angles, position and velocity) to and from a flat
 * snapshot of eight floats, and writes or reads that snapshot as packed float deltas against a
 * baseline. A three-bit change mask gates the fields, with one bit for each vector. GetState
 * builds one shared static State the first time it runs in a server, client or thin-client world,
 * filling in sizes, send settings, prediction error names and function pointers to the static AOT_
 * entry points. Each entry point makes a default instance and forwards to the public methods,
 * which cast raw pointers to Snapshot or FreeFlyState references and call the private helpers
 * whose names end in Generated. On the send side the snapshot is filled, a change mask is computed
 * and the changed fields are written; the receive side reads fields in the same order and fills
 * the unchanged ones from the baseline.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.NetCode.LowLevel.Unsafe;
using Unity.Profiling;

namespace Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components
{
	using Game.Modules.Player.Movement.FreeFly.Components;

	/// <summary>
	/// Serializer for FreeFlyState with no instance fields, so every default instance behaves the
	/// same; the static AOT_ methods rely on this when they create a fresh one on each call.
	/// </summary>
	[BurstCompile]
	public struct Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer : IGhostSerializer
	{
		/// <summary>
		/// Flat snapshot layout of eight floats (32 bytes) in the order LookDegrees x and y,
		/// Position x, y and z, then Velocity x, y and z. Serialize, SerializeCombined and
		/// Deserialize all walk the fields in that same order, so adding or removing a field means
		/// updating every helper, the change mask and the prediction error list together.
		/// </summary>
		internal struct Snapshot
		{
			public float LookDegrees_x;
			public float LookDegrees_y;
			public float Position_x;
			public float Position_y;
			public float Position_z;
			public float Velocity_x;
			public float Velocity_y;
			public float Velocity_z;
		}

		/// <summary>
		/// One bit per vector: bit 0 is LookDegrees, bit 1 is Position and bit 2 is Velocity. A
		/// change in any single float of a vector sets that vector's bit, and all of its floats are
		/// then resent.
		/// </summary>
		private const int ChangeMaskBits = 3;
		public int ChangeMaskSizeInBits
		{
			get { return ChangeMaskBits;}
		}

		public bool HasGhostFields
		{
			get { return true; }
		}

		/// <summary>
		/// Bytes per snapshot entry, taken from the Snapshot layout; eight 4-byte floats give 32.
		/// </summary>
		public int SizeInSnapshot
		{
			get { return UnsafeUtility.SizeOf<Snapshot>(); }
		}

		/// <summary>
		/// Shared by all worlds in the process. s_StateInitialized becomes true only after
		/// SetupFunctionPointers succeeds, so until then every GetState call rebuilds s_State from
		/// scratch.
		/// </summary>
		private static bool s_StateInitialized;
		private static GhostComponentSerializer.State s_State;

		/// <summary>
		/// The static entry points below are stored as function pointers in the State. Each one
		/// builds a default instance, which is valid because the struct holds no fields. This one
		/// and AOT_Serialize pass the count, strides, offsets and baselines straight on to
		/// ComponentSerializationHelper.
		/// </summary>
		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PostSerializeDelegate))]
		private static void AOT_PostSerialize(IntPtr snapshotData, Int32 snapshotOffset, Int32 snapshotStride, Int32 maskOffsetInBits, Int32 count,
			                       IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
		{
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			ComponentSerializationHelper<FreeFlyState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer>.PostSerializeComponents(instance, snapshotData, snapshotOffset, snapshotStride,
				maskOffsetInBits, count, baselines, ref writer, ref compressionModel, entityStartBit);
		}

		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.SerializeDelegate))]
		private static void AOT_Serialize([NoAlias] IntPtr stateData, IntPtr snapshotData, Int32 snapshotOffset, Int32 snapshotStride, Int32 maskOffsetInBits,
			                       IntPtr componentData, Int32 count, IntPtr baselines, ref DataStreamWriter writer, ref StreamCompressionModel compressionModel, IntPtr entityStartBit)
		{
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			ComponentSerializationHelper<FreeFlyState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer>.SerializeComponents(instance, stateData, snapshotData, snapshotOffset,
				snapshotStride, maskOffsetInBits, componentData, count, baselines, ref writer, compressionModel, entityStartBit);
		}

		/// <summary>
		/// Copy between components and snapshots through ComponentSerializationHelper, passing both
		/// strides, the count and a default instance of this struct.
		/// </summary>
		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyToSnapshot(IntPtr stateData, IntPtr snapshotData, Int32 snapshotOffset, Int32 snapshotStride, 
			IntPtr componentData, Int32 componentStride, Int32 count)
        {
			ComponentSerializationHelper<FreeFlyState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer>.CopyComponentsToSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride,
				componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer));
        }

		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.CopyToFromSnapshotDelegate))]
        private static void AOT_CopyFromSnapshot(IntPtr stateData, IntPtr snapshotData, Int32 snapshotOffset, Int32 snapshotStride, 
			IntPtr componentData, Int32 componentStride, Int32 count)
        {
			ComponentSerializationHelper<FreeFlyState, Snapshot, Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer>.CopyComponentsFromSnapshot(stateData, snapshotData, snapshotOffset, snapshotStride,
				componentData, componentStride, count, default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer));
		}

		/// <summary>
		/// This entry point and the three after it forward to RestoreFromBackup, PredictDelta,
		/// Deserialize and ReportPredictionErrors on a default instance.
		/// </summary>
		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.RestoreFromBackupDelegate))]
		private static void AOT_RestoreFromBackup(IntPtr componentData, IntPtr backupData)
        {
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			instance.RestoreFromBackup(componentData, backupData);
        }

		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.PredictDeltaDelegate))]
		private static void AOT_PredictDelta(IntPtr snapshotData, IntPtr baseline1Data, IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
		{
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			instance.PredictDelta(snapshotData, baseline1Data, baseline2Data, ref predictor);
		}

		/// <summary>
		/// Reorders the arguments to match the instance Deserialize, which takes changeMaskData and
		/// startOffset before the snapshot and baseline pointers.
		/// </summary>
		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.DeserializeDelegate))]
		private static void AOT_Deserialize(IntPtr snapshotData, IntPtr baselineData, ref DataStreamReader reader, ref StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset)
		{
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			instance.Deserialize(ref reader, compressionModel, changeMaskData, startOffset, snapshotData, baselineData);
		}

		[BurstCompile(DisableDirectCall = true)]
		[AOT.MonoPInvokeCallback(typeof(GhostComponentSerializer.ReportPredictionErrorsDelegate))]
        private static void AOT_ReportPredictionErrors(IntPtr componentData, IntPtr backupData, IntPtr errorsList, Int32 errorsCount)
        {
			var instance = default(Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyStateGhostComponentSerializer);
			instance.ReportPredictionErrors(componentData, backupData, errorsList, errorsCount);
        }

		/// <summary>
		/// Returns s_State and builds it on the first call from a world flagged as a server, client
		/// or thin client. Calls from any other world rebuild the state each time and leave it
		/// without function pointers.
		/// </summary>
		static internal GhostComponentSerializer.State GetState(ref SystemState state)
		{
			if (!s_StateInitialized)
			{
				// The sizes and ChangeMaskBits recorded here must agree with what the helpers
				// below read and write: SnapshotSize is the 32-byte Snapshot, and the mask is 3
				// bits wide.
				s_State = new GhostComponentSerializer.State
				{
					GhostFieldsHash = 13587474314379244434,
					ComponentType = ComponentType.ReadWrite<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(),
					ComponentSize = UnsafeUtility.SizeOf<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(),
					SnapshotSize = UnsafeUtility.SizeOf<Snapshot>(),
					ChangeMaskBits = ChangeMaskBits,
					PrefabType = GhostPrefabType.All,
					SendMask = GhostSendType.AllClients | GhostSendType.OnlyPredictedClients,
					SendToOwner = SendToOwnerType.All,
					VariantHash = 9896771767839004500,
					SerializationStrategyIndex = -1,
					SerializesEnabledBit = 0,
					ProfilerMarker = new ProfilerMarker("Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState"),
					VariantTypeFullNameHash = Unity.Entities.TypeHash.FNV1A64("Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState")
				};

				// Overrides the measured size with 0 when ComponentType reports the type as zero
				// sized.
				if (s_State.ComponentType.IsZeroSized)
				{
					s_State.ComponentSize = 0;
				}

				// The outer marker is named after the component type and the inner one after the
				// serializer. Together they time function pointer setup and name collection, and
				// their Begin and End calls nest in matching order.
				s_State.ProfilerMarker.Begin();

				var stateProfilerMarker = new ProfilerMarker("Assembly_CSharp_Generated_Game_Modules_Player_Movement_FreeFly_Components_FreeFlyState");
				stateProfilerMarker.Begin();
				// Using |= leaves the flag false whenever SetupFunctionPointers returns false, so
				// the next call starts over. It cannot clear a flag that is already true, because
				// this branch only runs while the flag is false.
				s_StateInitialized |= SetupFunctionPointers(ref s_State, ref state);
				// Appends the three error names to the new State's PredictionErrorNames and stores
				// the returned count of 3. That count must equal the number of slots
				// ReportPredictionErrorsGenerated fills, and the two must keep the same order.
				s_State.NumPredictionErrors = GetPredictionErrorNamesGenerated(ref s_State.PredictionErrorNames);
				stateProfilerMarker.End();

				s_State.ProfilerMarker.End();
			}

			return s_State;
		}

		/// <summary>
		/// Stores a function pointer for each AOT_ method and returns true, but only when the
		/// world's flags contain all bits of GameServer, GameClient or GameThinClient. Any other
		/// world returns false with the pointers left unset.
		/// </summary>
		private static bool SetupFunctionPointers(ref GhostComponentSerializer.State state, ref SystemState systemState)
		{
			// Each test masks the flags and compares the result with the whole flag value, so the
			// world counts only when every bit of that flag is set.
			if ((systemState.WorldUnmanaged.Flags & WorldFlags.GameServer) != WorldFlags.GameServer &&
				(systemState.WorldUnmanaged.Flags & WorldFlags.GameClient) != WorldFlags.GameClient &&
				(systemState.WorldUnmanaged.Flags & WorldFlags.GameThinClient) != WorldFlags.GameThinClient)
				return false;

			// CopyFromSnapshot and CopyToSnapshot share one delegate type, so swapping their two
			// targets would still compile but would reverse the copy direction.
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
		/// Copies each vector of the component into the snapshot one float at a time;
		/// serializerState is not read.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void CopyToSnapshotGenerated([NoAlias]in GhostSerializerState serializerState, [NoAlias]ref Snapshot snapshot, [NoAlias]ref global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState component)
        {
			snapshot.LookDegrees_x = (float)component.LookDegrees.x;
			snapshot.LookDegrees_y = (float)component.LookDegrees.y;
			snapshot.Position_x = (float)component.Position.x;
			snapshot.Position_y = (float)component.Position.y;
			snapshot.Position_z = (float)component.Position.z;
			snapshot.Velocity_x = (float)component.Velocity.x;
			snapshot.Velocity_y = (float)component.Velocity.y;
			snapshot.Velocity_z = (float)component.Velocity.z;

        }

		/// <summary>
		/// Sets the component from snapshotBefore only, without reading snapshotAfter or either
		/// interpolation factor. Example: with Position_x at 1 before and 3 after and a factor of
		/// 0.5, Position.x becomes 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void CopyFromSnapshotGenerated([NoAlias]in GhostDeserializerState deserializerState, [NoAlias]ref global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [NoAlias]ref Snapshot snapshotBefore, [NoAlias]ref Snapshot snapshotAfter)
		{
			component.LookDegrees = new Unity.Mathematics.float2(snapshotBefore.LookDegrees_x, snapshotBefore.LookDegrees_y);
			component.Position = new Unity.Mathematics.float3(snapshotBefore.Position_x, snapshotBefore.Position_y, snapshotBefore.Position_z);
			component.Velocity = new Unity.Mathematics.float3(snapshotBefore.Velocity_x, snapshotBefore.Velocity_y, snapshotBefore.Velocity_z);
		}

        /// <summary>
        /// Writes all eight saved scalars back into the component, returning LookDegrees, Position
        /// and Velocity to their values from the backup.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void RestoreFromBackupGenerated([NoAlias]ref global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState component, [NoAlias]ref global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState backup)
        {
			component.LookDegrees.x = backup.LookDegrees.x;

			component.LookDegrees.y = backup.LookDegrees.y;

			component.Position.x = backup.Position.x;

			component.Position.y = backup.Position.y;

			component.Position.z = backup.Position.z;

			component.Velocity.x = backup.Velocity.x;

			component.Velocity.y = backup.Velocity.y;

			component.Velocity.z = backup.Velocity.z;

        }

		/// <summary>
		/// Contains no statements, so any snapshot passed in as the prediction target keeps the
		/// values it already had.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void PredictDeltaGenerated([NoAlias]ref Snapshot snapshot, [NoAlias]ref Snapshot baseline1, [NoAlias]ref Snapshot baseline2, [NoAlias]ref GhostDeltaPredictor predictor)
		{

		}

		/// <summary>
		/// Builds the three-bit mask by comparing each snapshot float with the baseline, then
		/// stores it at startOffset in changeMaskData. Because the comparisons use !=, a NaN always
		/// counts as changed, while 0 and -0 count as equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void CalculateChangeMaskGenerated([NoAlias]ref Snapshot snapshot, [NoAlias]ref Snapshot baseline, [NoAlias]IntPtr changeMaskData, int startOffset)
        {
			// Example: if only Position_y differs, bits 0 and 2 stay clear and bit 1 is set, so
			// the mask is 0b010, which is 2.
			uint changeMask = (snapshot.LookDegrees_x != baseline.LookDegrees_x) || (snapshot.LookDegrees_y != baseline.LookDegrees_y) ? 1u : 0;
			changeMask |= (snapshot.Position_x != baseline.Position_x || snapshot.Position_y != baseline.Position_y || snapshot.Position_z != baseline.Position_z) ? (1u<<1) : 0;
			changeMask |= (snapshot.Velocity_x != baseline.Velocity_x || snapshot.Velocity_y != baseline.Velocity_y || snapshot.Velocity_z != baseline.Velocity_z) ? (1u<<2) : 0;
			GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
        }

		/// <summary>
		/// Writes the changed vectors using a mask that CalculateChangeMask has already stored at
		/// the same startOffset, so that call must come first. Each set bit writes every float of
		/// its vector as a packed delta from the baseline. With a mask of 2, only Position x, y and
		/// z are written, including any of the three that did not change.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void SerializeGenerated([NoAlias]ref Snapshot snapshot, [NoAlias]ref Snapshot baseline, [NoAlias]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, ChangeMaskBits);
			if ((changeMask & (1 << 0)) != 0)
				writer.WritePackedFloatDelta(snapshot.LookDegrees_x, baseline.LookDegrees_x, compressionModel);
			if ((changeMask & (1 << 0)) != 0)
				writer.WritePackedFloatDelta(snapshot.LookDegrees_y, baseline.LookDegrees_y, compressionModel);
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_x, baseline.Position_x, compressionModel);
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_y, baseline.Position_y, compressionModel);
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_z, baseline.Position_z, compressionModel);
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_x, baseline.Velocity_x, compressionModel);
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_y, baseline.Velocity_y, compressionModel);
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_z, baseline.Velocity_z, compressionModel);
		}

		/// <summary>
		/// Computes the mask and writes the fields in a single pass, then stores the mask. The bits
		/// are ORed in one vector at a time, and each test checks only its own bit, so the bytes
		/// written match running CalculateChangeMask followed by Serialize.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void SerializeCombinedGenerated([NoAlias]ref Snapshot snapshot, [NoAlias]ref Snapshot baseline, [NoAlias]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			uint changeMask = (snapshot.LookDegrees_x != baseline.LookDegrees_x) || (snapshot.LookDegrees_y != baseline.LookDegrees_y) ? 1u : 0;
			if ((changeMask & (1 << 0)) != 0)
				writer.WritePackedFloatDelta(snapshot.LookDegrees_x, baseline.LookDegrees_x, compressionModel);
			if ((changeMask & (1 << 0)) != 0)
				writer.WritePackedFloatDelta(snapshot.LookDegrees_y, baseline.LookDegrees_y, compressionModel);
			changeMask |= (snapshot.Position_x != baseline.Position_x || snapshot.Position_y != baseline.Position_y || snapshot.Position_z != baseline.Position_z) ? (1u<<1) : 0;
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_x, baseline.Position_x, compressionModel);
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_y, baseline.Position_y, compressionModel);
			if ((changeMask & (1 << 1)) != 0)
				writer.WritePackedFloatDelta(snapshot.Position_z, baseline.Position_z, compressionModel);
			changeMask |= (snapshot.Velocity_x != baseline.Velocity_x || snapshot.Velocity_y != baseline.Velocity_y || snapshot.Velocity_z != baseline.Velocity_z) ? (1u<<2) : 0;
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_x, baseline.Velocity_x, compressionModel);
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_y, baseline.Velocity_y, compressionModel);
			if ((changeMask & (1 << 2)) != 0)
				writer.WritePackedFloatDelta(snapshot.Velocity_z, baseline.Velocity_z, compressionModel);
			// The mask goes only to changeMaskData and is not written to the stream; Deserialize
			// needs this same mask as its changeMaskData to read the fields back.
			GhostComponentSerializer.CopyToChangeMask(changeMaskData, changeMask, startOffset, ChangeMaskBits);
		}

		/// <summary>
		/// Reverses SerializeGenerated. For each float whose vector bit is set, it reads a packed
		/// delta against the baseline; otherwise it copies the baseline value. The field order
		/// matches the writers, and a reader with a different order or mask would misread every
		/// value that follows.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static void DeserializeGenerated(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMaskData, int startOffset, [NoAlias]ref Snapshot snapshot, [NoAlias]ref Snapshot baseline)
		{
			// Reads the same three bits the writer used, starting at startOffset.
			uint changeMask = GhostComponentSerializer.CopyFromChangeMask(changeMaskData, startOffset, ChangeMaskBits);
			if ((changeMask & (1 << 0)) != 0)
				snapshot.LookDegrees_x = reader.ReadPackedFloatDelta(baseline.LookDegrees_x, compressionModel);
			else
				snapshot.LookDegrees_x = baseline.LookDegrees_x;
			if ((changeMask & (1 << 0)) != 0)
				snapshot.LookDegrees_y = reader.ReadPackedFloatDelta(baseline.LookDegrees_y, compressionModel);
			else
				snapshot.LookDegrees_y = baseline.LookDegrees_y;
			if ((changeMask & (1 << 1)) != 0)
				snapshot.Position_x = reader.ReadPackedFloatDelta(baseline.Position_x, compressionModel);
			else
				snapshot.Position_x = baseline.Position_x;
			if ((changeMask & (1 << 1)) != 0)
				snapshot.Position_y = reader.ReadPackedFloatDelta(baseline.Position_y, compressionModel);
			else
				snapshot.Position_y = baseline.Position_y;
			if ((changeMask & (1 << 1)) != 0)
				snapshot.Position_z = reader.ReadPackedFloatDelta(baseline.Position_z, compressionModel);
			else
				snapshot.Position_z = baseline.Position_z;
			if ((changeMask & (1 << 2)) != 0)
				snapshot.Velocity_x = reader.ReadPackedFloatDelta(baseline.Velocity_x, compressionModel);
			else
				snapshot.Velocity_x = baseline.Velocity_x;
			if ((changeMask & (1 << 2)) != 0)
				snapshot.Velocity_y = reader.ReadPackedFloatDelta(baseline.Velocity_y, compressionModel);
			else
				snapshot.Velocity_y = baseline.Velocity_y;
			if ((changeMask & (1 << 2)) != 0)
				snapshot.Velocity_z = reader.ReadPackedFloatDelta(baseline.Velocity_z, compressionModel);
			else
				snapshot.Velocity_z = baseline.Velocity_z;
		}

		/// <summary>
		/// Raises each error slot to the distance between the component and the backup whenever
		/// that distance is larger, so each slot keeps the largest error across calls that share
		/// the list. The slots are 0 for LookDegrees, 1 for Position and 2 for Velocity, matching
		/// the names list. Example: a Position of (0,0,0) against a backup of (3,4,0) gives a
		/// distance of 5, which replaces a stored 2 but not a stored 7.
		/// </summary>
		private static void ReportPredictionErrorsGenerated(in global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState component, in global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState backup, IntPtr errorsList, Int32 errorsCount)
        {
			// Writes to indices 0, 1 and 2 of this list.
			var errors = GhostComponentSerializer.ConvertToUnsafeList(errorsList, errorsCount);
			int errorIndex = 0;
			 errors[errorIndex] = math.max(errors[errorIndex], math.distance(component.LookDegrees, backup.LookDegrees)); ++errorIndex;
			 errors[errorIndex] = math.max(errors[errorIndex], math.distance(component.Position, backup.Position)); ++errorIndex;
			 errors[errorIndex] = math.max(errors[errorIndex], math.distance(component.Velocity, backup.Velocity)); ++errorIndex;
        }

		/// <summary>
		/// Appends the three names to names without clearing it, and returns 3. A comma goes before
		/// every name except the first, because errorIndex is still 0 on the first check. Starting
		/// from an empty string, this gives .LookDegrees,.Position,.Velocity.
		/// </summary>
		internal static int GetPredictionErrorNamesGenerated(ref FixedString512Bytes names)
        {
			int errorIndex = 0;
			if (errorIndex != 0)
			                          names.Append( (FixedString32Bytes)"," );
			                          names.Append( (FixedString512Bytes)".LookDegrees" );
			                         ++errorIndex;
			if (errorIndex != 0)
			                          names.Append( (FixedString32Bytes)"," );
			                          names.Append( (FixedString512Bytes)".Position" );
			                         ++errorIndex;
			if (errorIndex != 0)
			                          names.Append( (FixedString32Bytes)"," );
			                          names.Append( (FixedString512Bytes)".Velocity" );
			                         ++errorIndex;
			return errorIndex;
        }

		/// <summary>
		/// The explicit interface members forward to the public methods of the same name. Those
		/// cast the raw pointers to Snapshot or FreeFlyState references before calling the helpers.
		/// </summary>
		void IGhostSerializer.CopyToSnapshot(in GhostSerializerState serializerState, IntPtr snapshot, IntPtr component)
		{
			CopyToSnapshot(in serializerState, snapshot, component);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void CopyToSnapshot([NoAlias]in GhostSerializerState serializerState, [NoAlias]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr component)
		{
			CopyToSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(component));
		}

		void IGhostSerializer.CopyFromSnapshot(in GhostDeserializerState serializerState, IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, IntPtr snapshotBefore, IntPtr snapshotAfter)
		{
			CopyFromSnapshot(in serializerState, component, snapshotInterpolationFactor, snapshotInterpolationFactorRaw, snapshotBefore, snapshotAfter);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void CopyFromSnapshot([NoAlias]in GhostDeserializerState serializerState, [NoAlias]IntPtr component, float snapshotInterpolationFactor, float snapshotInterpolationFactorRaw, [NoAlias][ReadOnly]IntPtr snapshotBefore, [NoAlias][ReadOnly]IntPtr snapshotAfter)
		{
			CopyFromSnapshotGenerated(in serializerState, ref GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(component), snapshotInterpolationFactor, snapshotInterpolationFactorRaw, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotBefore), ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotAfter));
		}

		/// <summary>
		/// Casts both pointers to Snapshot and fills the three mask bits at startOffset.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void CalculateChangeMask([NoAlias][ReadOnly]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr baseline, [NoAlias]IntPtr changeMaskData, int startOffset)
		{
			CalculateChangeMaskGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset);
		}

		/// <summary>
		/// Casts the three pointers to Snapshot references and forwards them to
		/// PredictDeltaGenerated, which leaves all three unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void PredictDelta([NoAlias]IntPtr snapshotData, [NoAlias]IntPtr baseline1Data, [NoAlias]IntPtr baseline2Data, ref GhostDeltaPredictor predictor)
		{
			ref var snapshot = ref GhostComponentSerializer.TypeCast<Snapshot>(snapshotData);
			ref var baseline1 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1Data);
			ref var baseline2 = ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2Data);
			PredictDeltaGenerated(ref snapshot, ref baseline1, ref baseline2, ref predictor);
		}

		void IGhostSerializer.SerializeCombined(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			SerializeCombined(snapshot, baseline, changeMaskData, startOffset, ref writer, compressionModel);
		}

		void IGhostSerializer.SerializeWithPredictedBaseline(IntPtr snapshot, IntPtr baseline0, IntPtr baseline1, IntPtr baseline2, ref GhostDeltaPredictor predictor, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
        {
			SerializeWithPredictedBaseline(snapshot, baseline0, baseline1, baseline2, ref predictor, changeMaskData, startOffset, ref writer, compressionModel);
        }

		void IGhostSerializer.Serialize(IntPtr snapshot, IntPtr baseline, IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			Serialize(snapshot, baseline, changeMaskData, startOffset, ref writer, compressionModel);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SerializeCombined([NoAlias][ReadOnly]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr baseline, [NoAlias]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, compressionModel);
		}

		/// <summary>
		/// Copies baseline0 into a local so the prediction step never writes through the caller's
		/// pointer. It applies PredictDeltaGenerated to that copy together with baseline1 and
		/// baseline2, then diffs the snapshot against the copy on the combined path. Because the
		/// prediction leaves the copy unchanged, the output equals SerializeCombined against
		/// baseline0.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SerializeWithPredictedBaseline([NoAlias][ReadOnly]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr baseline0, [NoAlias][ReadOnly]IntPtr baseline1, [NoAlias][ReadOnly]IntPtr baseline2, ref GhostDeltaPredictor predictor, [NoAlias][ReadOnly]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			var predictedBaseline = GhostComponentSerializer.TypeCast<Snapshot>(baseline0);
			PredictDeltaGenerated(ref predictedBaseline, ref GhostComponentSerializer.TypeCast<Snapshot>(baseline1), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline2), ref predictor);
			SerializeCombinedGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref predictedBaseline, changeMaskData, startOffset, ref writer, compressionModel);
		}

		/// <summary>
		/// Uses the mask already stored at startOffset, unlike SerializeCombined, which computes
		/// the mask itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Serialize([NoAlias][ReadOnly]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr baseline, [NoAlias]IntPtr changeMaskData, int startOffset, ref DataStreamWriter writer, in StreamCompressionModel compressionModel)
		{
			SerializeGenerated(ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline), changeMaskData, startOffset, ref writer, compressionModel);
		}

		void IGhostSerializer.Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, IntPtr snapshot, IntPtr baseline)
		{
			Deserialize(ref reader, compressionModel, changeMask, startOffset, snapshot, baseline);
		}

		/// <summary>
		/// Fills the Snapshot at snapshot from the stream, using the Snapshot at baseline for
		/// unchanged fields and as the base for each delta.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Deserialize(ref DataStreamReader reader, in StreamCompressionModel compressionModel, IntPtr changeMask, int startOffset, [NoAlias]IntPtr snapshot, [NoAlias][ReadOnly]IntPtr baseline)
		{
			DeserializeGenerated(ref reader, compressionModel, changeMask, startOffset, ref GhostComponentSerializer.TypeCast<Snapshot>(snapshot), ref GhostComponentSerializer.TypeCast<Snapshot>(baseline));
		}

		/// <summary>
		/// Copies the backup's LookDegrees, Position and Velocity into the live component.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RestoreFromBackup([NoAlias]IntPtr component, [NoAlias][ReadOnly]IntPtr backup)
        {
			RestoreFromBackupGenerated(ref GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(component), ref GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(backup));
        }

		/// <summary>
		/// Casts both pointers to FreeFlyState and folds the distance for each vector into the
		/// errors list.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void ReportPredictionErrors([NoAlias][ReadOnly]IntPtr component, [NoAlias][ReadOnly]IntPtr backup, IntPtr errorsList, Int32 errorsCount)
        {
			ReportPredictionErrorsGenerated(in GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(component), in GhostComponentSerializer.TypeCast<global::Game.Modules.Player.Movement.FreeFly.Components.FreeFlyState>(backup), errorsList, errorsCount);
        }
	}
}
