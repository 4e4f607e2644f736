/*
 * Runs during predicted fixed-step simulation on server and client, after aim is resolved. It
 * first picks a new painting color for each simulated player whose NextColor input fired. It then
 * turns the aim target, paint input and color into a PaintingRequest that stays enabled only while
 * painting a Paintable target.
 */
using Game.Modules.Painting;
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;

namespace Game.Modules.Player.Systems
{
    [UpdateInGroup(typeof(PredictedFixedStepSimulationSystemGroup))]
    [UpdateAfter(typeof(PlayerAimSystem))]
    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    [BurstCompile]
    public partial struct PlayerPaintingSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<NetworkTime>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var networkTime = SystemAPI.GetSingleton<NetworkTime>();

            foreach (var (paintingColor, input, ghostOwner) in SystemAPI
                         .Query<RefRW<PlayerPaintingColor>, RefRO<PlayerInput>, RefRO<GhostOwner>>()
                         .WithAll<Simulate>())
            {
                if (!input.ValueRO.NextColor.IsSet)
                {
                    continue;
                }

                // Seeding from the server tick and network id gives prediction and server the same
                // color for each tick and player; OR with 1 keeps the seed nonzero, as Random
                // requires.
                var seed = math.hash(new uint2(networkTime.ServerTick.TickIndexForValidTick, (uint)ghostOwner.ValueRO.NetworkId)) | 1u;
                var random = new Unity.Mathematics.Random(seed);
                // Upper bounds are exclusive, so each channel lands in 0..255 and the byte casts
                // lose nothing.
                var color = random.NextUInt3(new uint3(0, 0, 0), new uint3(256, 256, 256));
                paintingColor.ValueRW.Value = new Rgb24((byte)color.x, (byte)color.y, (byte)color.z);
            }

            // WithPresent also matches entities whose PaintingRequest is disabled, so it can be
            // enabled again.
            foreach (var (aimTarget, input, paintingColor, entity) in SystemAPI
                         .Query<RefRO<PlayerAimTarget>, RefRO<PlayerInput>, RefRO<PlayerPaintingColor>>()
                         .WithAll<Simulate>().WithPresent<PaintingRequest>().WithEntityAccess())
            {
                var isPaintingTarget = input.ValueRO.Paint && SystemAPI.HasComponent<Paintable>(aimTarget.ValueRO.Target);
                if (isPaintingTarget)
                {
                    SystemAPI.SetComponent(entity, new PaintingRequest
                    {
                        Target = aimTarget.ValueRO.Target,
                        TargetPosition = aimTarget.ValueRO.HitPosition,
                        Color = paintingColor.ValueRO.Value,
                    });
                }

                // When not painting, the request is disabled rather than cleared, so its last data
                // stays behind.
                SystemAPI.SetComponentEnabled<PaintingRequest>(entity, isPaintingTarget);
            }
        }
    }
}
