/*
 * Each predicted fixed step, after free-fly movement has updated transforms, this system casts a
 * forward ray from every simulated aiming entity. It records the paintable entity struck and the
 * hit point, or clears that record.
 */
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Game.Modules.Player.Movement.FreeFly.Systems;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Physics;
using Unity.Transforms;

namespace Game.Modules.Player.Systems
{
    [UpdateInGroup(typeof(PredictedFixedStepSimulationSystemGroup))]
    [UpdateAfter(typeof(FreeFlyMovementSimulationSystem))]
    [BurstCompile]
    public partial struct PlayerAimSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // Without a physics world there is nothing to raycast, so updates are skipped until
            // one exists.
            state.RequireForUpdate<PhysicsWorldSingleton>();
        }

        [BurstCompile]
        public void OnDestroy(ref SystemState state) { }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            PhysicsWorldSingleton physicsWorldSingleton = SystemAPI.GetSingleton<PhysicsWorldSingleton>();
            foreach ((RefRW<PlayerAimTarget> playerAimTarget, RefRO<LocalTransform> localTransform, RefRO<PlayerAimProperties> playerAimProperties) in
                     SystemAPI.Query<RefRW<PlayerAimTarget>, RefRO<LocalTransform>, RefRO<PlayerAimProperties>>()
                         .WithAll<Simulate>())
            {
                float3 origin = localTransform.ValueRO.Position;
                // Rotating +Z by the entity's rotation gives its facing; with identity rotation,
                // position (0,0,0) and MaxCheckDistance 10, the ray ends at (0,0,10).
                float3 direction = math.rotate(localTransform.ValueRO.Rotation, math.forward());

                RaycastInput raycastInput = new RaycastInput
                {
                    Start = origin,
                    End = origin + direction * playerAimProperties.ValueRO.MaxCheckDistance,
                    Filter = CollisionFilter.Default,
                };
                // Only the closest hit is tested, so a non-paintable body in front hides any
                // paintable one behind it.
                if (physicsWorldSingleton.CastRay(raycastInput, out RaycastHit hit) &&
                    SystemAPI.HasComponent<Paintable>(hit.Entity))
                {
                    playerAimTarget.ValueRW.Target = hit.Entity;
                    playerAimTarget.ValueRW.HitPosition = hit.Position;
                }
                else
                {
                    // Resetting the whole struct leaves Target as Entity.Null and HitPosition
                    // zero.
                    playerAimTarget.ValueRW = default;
                }
            }
        }
    }
}
