/*
 * Advances painting progress each predicted simulation step, on server and client, for entities
 * with a PaintingProcess and PaintingState. The process rate eases toward 1 while painted or once
 * progress passes the auto-finish threshold, and toward 0 otherwise. Progress then grows by that
 * rate and is capped at 1. Until the state completes, its origin drifts toward the process target.
 * The process is switched off either when an unpainted rate decays to the minimum or on
 * completion, and only on full ticks.
 */
using Game.Common;
using Game.Modules.Painting.Components;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;

namespace Game.Modules.Painting.Systems
{
    [UpdateInGroup(typeof(PredictedSimulationSystemGroup))]
    [UpdateAfter(typeof(PredictedFixedStepSimulationSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    public partial struct PaintingProgressionSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // OnUpdate reads both singletons with GetSingleton, so it runs only once each exists.
            state.RequireForUpdate<NetworkTime>();
            state.RequireForUpdate<PaintingConfiguration>();
        }

        public void OnUpdate(ref SystemState state)
        {
            var config = SystemAPI.GetSingleton<PaintingConfiguration>();
            var networkTime = SystemAPI.GetSingleton<NetworkTime>();
            var deltaTime = state.WorldUnmanaged.Time.DeltaTime;

            foreach (var (process, processEnabled, paintingState, entity) in
                     SystemAPI.Query<
                             RefRW<PaintingProcess>,
                             EnabledRefRW<PaintingProcess>,
                             RefRW<PaintingState>>()
                         .WithAll<Simulate>()
                         .WithEntityAccess())
            {
                if (process.ValueRO.IsPainted)
                {
                    process.ValueRW.ProgressRate = math.lerp(process.ValueRW.ProgressRate, 1f,
                        mathUtils.expLerpFactor(config.ProgressRateAttackHalfLife, deltaTime));
                }
                else
                {
                    // The multiplier scales the time handed to the factor, so the rate climbs
                    // toward 1 faster than while painted.
                    if (config.AutoFinishProgressThreshold <= paintingState.ValueRO.Progress)
                    {
                        process.ValueRW.ProgressRate = math.lerp(process.ValueRW.ProgressRate, 1f,
                            mathUtils.expLerpFactor(config.ProgressRateAttackHalfLife,
                                deltaTime * config.AutoFinishProgressRateMultiplier));
                    }
                    else
                    {
                        process.ValueRW.ProgressRate = math.lerp(process.ValueRW.ProgressRate, 0f,
                            mathUtils.expLerpFactor(config.ProgressRateDecayHalfLife, deltaTime));
                        if (process.ValueRW.ProgressRate <= config.MinimumProgressRate)
                        {
                            // Partial ticks are predicted again later, so the process is cleared
                            // and disabled only on a full tick; until then progress is left
                            // unchanged.
                            if (networkTime.IsPartialTick)
                            {
                                continue;
                            }

                            process.ValueRW.Painter = Entity.Null;
                            process.ValueRW.ProgressRate = 0f;
                            processEnabled.ValueRW = false;
                            continue;
                        }
                    }
                }

                // With a process rate of 0.5, a configured rate of 0.2 and a delta time of 0.1,
                // progress rises by 0.01.
                paintingState.ValueRW.Progress = math.min(1f,
                    paintingState.ValueRO.Progress +
                    process.ValueRW.ProgressRate * config.ProgressRate * deltaTime);

                if (!paintingState.ValueRW.IsCompleted)
                {
                    // The factor's time is the process rate times delta time, so the origin moves
                    // slower as the rate drops.
                    paintingState.ValueRW.Origin = math.lerp(paintingState.ValueRO.Origin,
                        process.ValueRO.TargetPosition,
                        mathUtils.expLerpFactor(config.OriginConvergenceHalfLife,
                            process.ValueRW.ProgressRate * deltaTime));
                }
                else if (!networkTime.IsPartialTick)
                {
                    // The finished color becomes the base color, and the process stops on this
                    // full tick.
                    paintingState.ValueRW.BaseColor = paintingState.ValueRO.Color;
                    process.ValueRW.ProgressRate = 0f;
                    processEnabled.ValueRW = false;
                }
            }
        }
    }
}
