using Game.Modules.Painting.Components;
using Unity.Burst;
using Unity.Entities;
using Unity.NetCode;

namespace Game.Modules.Painting.Systems
{
    [BurstCompile]
    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation, WorldSystemFilterFlags.Default)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(GhostSimulationSystemGroup))]
    [UpdateBefore(typeof(PredictedSimulationSystemGroup))]
    public partial struct PaintingSnapshotCaptureSystem : ISystem
    {
        /// <summary>
        /// Nothing is set up here; the query in OnUpdate is built from SystemAPI.
        /// </summary>
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state)
        {
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Captures each predicted ghost's painting state once per newly applied server tick,
            // before prediction runs, so the copy reflects server data rather than predicted
            // values. Entities without a valid applied tick are skipped until one arrives.
            foreach (var (snapshot, ghost, paintingState, entity) in
                     SystemAPI.Query<RefRO<PaintingSnapshotData>, RefRO<PredictedGhost>, RefRO<PaintingState>>()
                         .WithEntityAccess())
            {
                // Skip if we don't have a valid tick to capture
                if (!ghost.ValueRO.AppliedTick.IsValid)
                    continue;

                // Skip if the tick is older than or equal to what we've already captured
                if (snapshot.ValueRO.Tick.IsValid && !ghost.ValueRO.AppliedTick.IsNewerThan(snapshot.ValueRO.Tick))
                    continue;

                // Set the snapshot data at the applied tick and preserve the current state
                SystemAPI.SetComponent(entity, new PaintingSnapshotData
                {
                    Tick = ghost.ValueRO.AppliedTick,
                    Process = SystemAPI.GetComponent<PaintingProcess>(entity),
                    State = paintingState.ValueRO
                });
            }
        }
    }
}
