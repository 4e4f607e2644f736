/*
 * Runs predicted free-fly movement for each simulated entity that has input and free-fly
 * properties, using Quake-style physics. Each update reads the NetworkTime and
 * ClientServerTickRate singletons to get a step length. For each entity it applies friction to the
 * stored velocity, accelerates toward the input direction, and clamps every velocity axis. It then
 * turns the transform by the look delta and moves it by velocity times the step.
 */
using Game.Modules.Player.Components;
using Game.Modules.Player.Movement.FreeFly.Components;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Transforms;
using UnityEngine;

namespace Game.Modules.Player.Movement.FreeFly.Systems
{
	[UpdateInGroup(typeof(PredictedSimulationSystemGroup))]
	[BurstCompile]
	public partial struct FreeFlyMovementSimulationSystem : ISystem
	{
		[BurstCompile]
		public void OnCreate(ref SystemState state)
		{
			state.RequireForUpdate<NetworkTime>();
			state.RequireForUpdate<ClientServerTickRate>();
		}

		[BurstCompile]
		public void OnDestroy(ref SystemState state)
		{
		}
		
		[BurstCompile]
		public void OnUpdate(ref SystemState state)
		{
			var networkTime = SystemAPI.GetSingleton<NetworkTime>();
			var tickRate = SystemAPI.GetSingleton<ClientServerTickRate>();
			
			int stepBatch = math.max(networkTime.SimulationStepBatchSize, 1);
			// Scaling the step by the batch size makes batched ticks cover the same time as single
			// ticks. For example, 1/60 s with a batch of 2 gives 1/30 s.
			float deltaTime = tickRate.SimulationFixedTimeStep * stepBatch;
			
			foreach (var (transform, state_, inputData, fFlyProps) in SystemAPI.Query<
				         RefRW<LocalTransform>,
				         RefRW<FreeFlyState>,
				         RefRO<PlayerInput>,
				         RefRO<FreeFlyProperties>
			         >().WithAll<Simulate>())
			{
				float3 forward = transform.ValueRO.Forward();
				float3 right = transform.ValueRO.Right();

				var input = inputData.ValueRO;
				bool wishDir = input.MoveForward || input.MoveBackward || input.MoveLeft || input.MoveRight;
				float3 movement = new float3((input.MoveRight ? 1 : 0) - (input.MoveLeft ? 1 : 0), 0, (input.MoveForward ? 1 : 0) - (input.MoveBackward ? 1 : 0));

				float3 wishAccel = movement.z * forward + movement.x * right;

				// Физика из quake
				float speed = math.length(state_.ValueRO.Velocity);
				speed = math.max(speed, fFlyProps.ValueRO.StopSpeed);
				// Friction is skipped whenever the horizontal components are both zero, even if
				// there is vertical velocity.
				float drop = state_.ValueRO.Velocity.x == 0.0f && state_.ValueRO.Velocity.z == 0.0f ?
					0.0f : speed * fFlyProps.ValueRO.Friction * deltaTime;
				
				// For example, with speed 10, friction 5.2 and dt 1/60, drop ≈ 0.867, so velocity
				// is scaled by about 0.913.
				state_.ValueRW.Velocity *= math.max(speed - drop, 0) / speed;

				// forward and right come from the same rotation, so one key gives length 1 and two
				// perpendicular keys give about 1.414 times MaxSpeed.
				float wishSpeed = wishDir ? math.length(wishAccel) * fFlyProps.ValueRO.MaxSpeed : 0;
				float wishDirSpeed = math.dot(state_.ValueRO.Velocity, wishAccel); // Текущая скорость в направлении игрока


				float addSpeed = wishSpeed - wishDirSpeed;
				// The gain per step is capped. With the defaults (acceleration 5, dt 1/60,
				// wishSpeed 15.24), velocity grows by at most about 1.27 per step.
				addSpeed = math.min(addSpeed, fFlyProps.ValueRO.Acceleration * deltaTime * wishSpeed);

				if (addSpeed > 0)
					state_.ValueRW.Velocity += addSpeed * (wishDir ? math.normalize(wishAccel) : 1);

				// Each axis is clamped separately, so a diagonal velocity can exceed MaxSpeed in
				// length.
				state_.ValueRW.Velocity = math.clamp(
					state_.ValueRW.Velocity,
					-fFlyProps.ValueRO.MaxSpeed,
					fFlyProps.ValueRO.MaxSpeed
				);

				// The look delta is scaled to 0.25 degrees per unit: y drives pitch and x drives
				// yaw. Multiplying on the right applies the turn in the entity's local frame.
				Quaternion rot =  Quaternion.Euler(inputData.ValueRO.LookDelta.y*0.25f, inputData.ValueRO.LookDelta.x*0.25f, 0);
				transform.ValueRW.Rotation = math.mul(transform.ValueRW.Rotation, rot);
				transform.ValueRW.Position += state_.ValueRO.Velocity * deltaTime;
			}
		}
	}
}
