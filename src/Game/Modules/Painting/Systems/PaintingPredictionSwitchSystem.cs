/*
 * Client-only system that flips paintable ghosts between predicted and interpolated mode around
 * local painting, without moving them itself: each change goes through the
 * GhostPredictionSwitchingQueues singleton. Each update first queues targets of locally owned
 * PaintingRequest components for prediction and records them in a persistent map with a reason. It
 * then walks that map and advances each reason. A local painter keeps the entity predicted, and a
 * remote painter sends it straight back to interpolation. After local painting, the entity waits
 * until the server snapshot matches the predicted state and the interpolation tick has passed that
 * snapshot before reverting.
 */
using Game.Modules.Painting.Components;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;
using Unity.Transforms;
using UnityEngine;

namespace Game.Modules.Painting.Systems {
    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation, WorldSystemFilterFlags.Default)]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(PredictedSimulationSystemGroup))]
    public partial struct PaintingPredictionSwitchSystem : ISystem {
        private enum PredictionReason {
            /// <summary>
            /// Automatically switch those painted by local user. Can be interrupted by someone else's painting.
            /// </summary>
            RequestedToBePredicted,

            /// <summary>
            /// Switch those painted by local user once the server has confirmed their state.
            /// </summary>
            PaintedLocally,

            /// <summary>
            /// Switch after server has confirmed during the interpolation tick. In this time window, if the client has pressed a button to start painting, then cancel the switch.
            /// </summary>
            WaitingForSafeTickToSwitchToInterpolation,
        }

        /// <summary>
        /// Tracked entities and why each stays predicted; persists across updates, and entries
        /// leave only when the entity is gone or has been queued back to interpolation.
        /// </summary>
        private NativeHashMap<Entity, PredictionState> _predictedEntities;

        private struct PredictionState {
            /// <summary>
            /// The reason to keep this entity be predicted by the client.
            /// </summary>
            public PredictionReason Reason;

            /// <summary>
            /// The entity will be switched to interpolation from this tick.
            /// </summary>
            public NetworkTick SafeToSwitchToInterpolationTick;
        }

        /// <inheritdoc cref="ISystem.OnCreate"/>
        public void OnCreate(ref SystemState state) {
            // 128 is only the starting capacity; the Persistent allocation outlives frames and is
            // released in OnDestroy.
            _predictedEntities = new NativeHashMap<Entity, PredictionState>(128, Allocator.Persistent);
            // OnUpdate calls GetSingleton on both types, so updates are skipped until both
            // singletons exist.
            state.RequireForUpdate<NetworkTime>();
            state.RequireForUpdate<GhostPredictionSwitchingQueues>();
        }

        /// <inheritdoc cref="ISystem.OnDestroy"/>
        public void OnDestroy(ref SystemState state) {
            if (_predictedEntities.IsCreated)
                _predictedEntities.Dispose();
        }

        /// <inheritdoc cref="ISystem.OnUpdate"/>
        public void OnUpdate(ref SystemState state) {
            var switchingQueues        = SystemAPI.GetSingletonRW<GhostPredictionSwitchingQueues>();
            var networkTime            = SystemAPI.GetSingleton<NetworkTime>();
            // Remembers the last entity queued in this update so the second loop does not
            // immediately queue it back; its conversion has not been applied yet, so it still
            // lacks PredictedGhost.
            var requestedToBePredicted = Entity.Null;
            foreach (var request in SystemAPI.Query<RefRO<PaintingRequest>>().WithAll<GhostOwnerIsLocal>()) {
                var entity = request.ValueRO.Target;
                if (!state.EntityManager.DoesEntityExist(entity))
                    continue;
                if (!state.EntityManager.HasComponent<Paintable>(entity))
                    continue;
                // Skipping tracked or already predicted entities keeps an entity from being queued
                // for prediction twice.
                if (_predictedEntities.ContainsKey(entity))
                    continue;
                if (state.EntityManager.HasComponent<PredictedGhost>(entity))
                    continue;
                requestedToBePredicted = entity;
                _predictedEntities[entity] = new PredictionState {
                    Reason = PredictionReason.RequestedToBePredicted,
                };
                // A zero duration asks for the switch with no blend time.
                switchingQueues.ValueRW.ConvertToPredictedQueue.Enqueue(
                    new ConvertPredictionEntry {
                        TargetEntity = entity,
                        TransitionDurationSeconds = 0f
                    }
                );
            }

            // The loop works on a copy, so the map can be written and shrunk safely while
            // iterating, and each iteration sees the state as it was before this loop, including
            // entries added above.
            var keyValueArrays = _predictedEntities.GetKeyValueArrays(Allocator.Temp);
            for (int i = 0; i < keyValueArrays.Length; i++) {
                var entity = keyValueArrays.Keys[i];
                var predictionState = keyValueArrays.Values[i];
                if (!state.EntityManager.DoesEntityExist(entity)) {
                    _predictedEntities.Remove(entity);
                    continue;
                }
                // Overwriting with PaintedLocally also drops any pending safe tick, which cancels
                // a switch that was waiting for the interpolation tick.
                if (state.EntityManager.HasComponent<PredictedGhost>(entity) &&
                    state.EntityManager.IsComponentEnabled<PaintingProcess>(entity)) {
                    var process = state.EntityManager.GetComponentData<PaintingProcess>(entity);
                    if (state.EntityManager.IsComponentEnabled<GhostOwnerIsLocal>(process.Painter)) {
                        _predictedEntities[entity] = new PredictionState {
                            Reason = PredictionReason.PaintedLocally,
                        };
                    } else {
                        switchingQueues.ValueRW.ConvertToInterpolatedQueue.Enqueue(
                            new ConvertPredictionEntry {
                                TargetEntity = entity,
                                TransitionDurationSeconds = 0f
                            }
                        );
                        _predictedEntities.Remove(entity);
                    }
                } else if (predictionState.Reason == PredictionReason.RequestedToBePredicted) {
                    // Any other entry still marked RequestedToBePredicted has no enabled
                    // PaintingProcess or is not predicted, so it is returned to interpolation.
                    if (entity == requestedToBePredicted)
                        continue;
                    switchingQueues.ValueRW.ConvertToInterpolatedQueue.Enqueue(
                        new ConvertPredictionEntry {
                            TargetEntity = entity,
                            TransitionDurationSeconds = 0f
                        }
                    );
                    _predictedEntities.Remove(entity);
                } else if (predictionState.Reason == PredictionReason.PaintedLocally) {
                    var paintingState    = state.EntityManager.GetComponentData<PaintingState>(entity);
                    var snapshot = state.EntityManager.GetComponentData<PaintingSnapshotData>(entity);
                    // Equality means the last received server snapshot agrees with the locally
                    // predicted PaintingState; until then the entity stays predicted.
                    if (paintingState.Equals(snapshot.State)) {
                        // The safe tick is one past the confirming snapshot, e.g. snapshot tick
                        // 100 gives 101.
                        var tick = snapshot.Tick;
                        tick.Increment();
                        _predictedEntities[entity] = new PredictionState {
                            Reason = PredictionReason.WaitingForSafeTickToSwitchToInterpolation,
                            SafeToSwitchToInterpolationTick = tick,
                        };
                    }
                } else if (predictionState.Reason == PredictionReason.WaitingForSafeTickToSwitchToInterpolation) {
                    // IsNewerThan is strict, so with safe tick 101 the switch is queued once the
                    // interpolation tick reaches 102 or later.
                    if (networkTime.InterpolationTick.IsNewerThan(predictionState.SafeToSwitchToInterpolationTick)) {
                        switchingQueues.ValueRW.ConvertToInterpolatedQueue.Enqueue(
                            new ConvertPredictionEntry {
                                TargetEntity = entity,
                                TransitionDurationSeconds = 0f
                            }
                        );
                        _predictedEntities.Remove(entity);
                    }
                }
            }
        }
    }
}
