/*
 * Resolves this tick's painting requests into at most one painter per target and starts or
 * continues the paint on that target. Every PaintingRequest entity is first grouped by its Target
 * entity. All simulated PaintingProcess flags are then cleared. Each requested target that still
 * exists, is simulated and is Paintable gets one winning request, which is written into its
 * PaintingProcess and, when a finished paint changes colour, into its PaintingState.
 */
using Game.Modules.Painting.Components;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;
using Unity.Transforms;

namespace Game.Modules.Painting.Systems
{
    [UpdateInGroup(typeof(PredictedFixedStepSimulationSystemGroup))]
    [UpdateAfter(typeof(Player.Systems.PlayerPaintingSystem))]
    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    public partial struct PaintingControlSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // The system does not update until a NetworkTime singleton exists, so the GetSingleton
            // call below cannot fail for lack of one.
            state.RequireForUpdate<NetworkTime>();
        }

        public void OnUpdate(ref SystemState state)
        {
            var networkTime = SystemAPI.GetSingleton<NetworkTime>();

            // 1. Build Intent Map: Key = Target Entity, Value = Request
            var intentMap = new NativeParallelMultiHashMap<Entity, PaintingIntent>(256, Allocator.Temp);
            
            // Several painters may name the same target; the multi-hash map keeps every one of
            // them under that target key instead of overwriting.
            foreach (var (request, reqEntity) in SystemAPI.Query<RefRO<PaintingRequest>>().WithEntityAccess())
            {
                intentMap.Add(request.ValueRO.Target, new PaintingIntent
                {
                    Painter = reqEntity,
                    Request = request.ValueRO
                });
            }

            // 2. Reset IsPainted for all active processes
            foreach (var process in SystemAPI.Query<RefRW<PaintingProcess>>().WithAll<Simulate>())
            {
                // Clearing first means that only targets given a winning request further down end
                // this tick with IsPainted true; targets skipped below stay false.
                process.ValueRW.IsPainted = false;
            }

            // 3. Iterate unique targets
            var uniqueTargets = intentMap.GetUniqueKeyArray(Allocator.Temp);

            // GetUniqueKeyArray returns the distinct keys together with their count in Item2, so
            // each target is resolved once however many requests name it.
            for (int i = 0; i < uniqueTargets.Item2; i++)
            {
                var targetEntity = uniqueTargets.Item1[i];
                // A request's Target can refer to an entity that no longer exists, so the target
                // is checked before any component is read from it.
                if (!SystemAPI.Exists(targetEntity))
                    continue;

                // Targets MUST be Simulate (Predicted or Local) to be processed
                if (!SystemAPI.IsComponentEnabled<Simulate>(targetEntity))
                    continue;
                
                // GetComponentRW on PaintingProcess and PaintingState below expects both on any
                // Paintable target.
                if (!SystemAPI.HasComponent<Paintable>(targetEntity))
                    continue;

                // Retrieve PaintingProcess
                var paintingProcess = SystemAPI.GetComponentRW<PaintingProcess>(targetEntity);

                // Resolve Conflict: Pick one winner
                PaintingIntent winner = default;
                
                var enumerator = intentMap.GetValuesForKey(targetEntity);
                // The current painter wins if it is among the requests, which keeps an ongoing
                // paint with one owner. Otherwise the winner is whichever request the enumerator
                // yields last.
                while (enumerator.MoveNext())
                {
                    winner = enumerator.Current;

                    // prefer the painter that already owns the process
                    if (paintingProcess.ValueRO.Painter == winner.Painter)
                        break;
                }

                var paintingState = SystemAPI.GetComponentRW<PaintingState>(targetEntity);
                var prevState = paintingState.ValueRO;
                // Only a finished paint is restarted. Example: completed red, winner asks for
                // blue, so BaseColor becomes red, Color becomes blue and Progress goes back to 0.
                // If the paint is not finished, PaintingState is left untouched and only the
                // process is updated.
                if (prevState.IsCompleted)
                {
                    // Target successfully restored, start new paint
                    if (paintingState.ValueRO.Color != winner.Request.Color)
                    {
                        paintingState.ValueRW.BaseColor = paintingState.ValueRO.Color;
                        paintingState.ValueRW.Color = winner.Request.Color;
                        paintingState.ValueRW.Origin = winner.Request.TargetPosition;
                        paintingState.ValueRW.Progress = 0; // start animation
                    }
                    else
                    {
                        // No visual change, skip re-trigger
                        continue;
                    }                    
                }

                // Update Process State
                paintingProcess.ValueRW.Painter = winner.Painter;
                paintingProcess.ValueRW.IsPainted = true;
                paintingProcess.ValueRW.TargetPosition = winner.Request.TargetPosition;
                // PaintingProcess is enableable. This system switches it on for each winning
                // target and never switches it off.
                SystemAPI.SetComponentEnabled<PaintingProcess>(targetEntity, true);
            }
        }

        /// <summary>
        /// Pairs the requesting entity with a copy of its request so the winner can be stored as
        /// the process Painter.
        /// </summary>
        struct PaintingIntent
        {
            public Entity Painter;
            public PaintingRequest Request;
        }
    }
}
