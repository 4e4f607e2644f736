/*
 * Bakes the inspector's free-fly tuning values into FreeFlyProperties on a dynamic entity. It also
 * adds a default FreeFlyState, whose Velocity the free-fly simulation system reads and updates
 * every step.
 */
using Game.Modules.Player.Movement.FreeFly.Components;
using Unity.Entities;
using UnityEngine;

namespace Game.Modules.Player.Movement.FreeFly.Authoring
{
	public class FreeFlyMovementAuthoring : MonoBehaviour
	{
		public float acceleration = 5f;
		public float maxSpeed = 15.24f; // 50 fps
		public float friction = 5.2f;
		/// <summary>
		/// The simulation raises speed to at least this value before computing friction, so even
		/// slow motion loses a minimum amount each step.
		/// </summary>
		public float stopSpeed = 0.0254f;

		private class FreeFlyMovementAuthoringBaker : Baker<FreeFlyMovementAuthoring>
		{
			public override void Bake(FreeFlyMovementAuthoring authoring)
			{
				var entity = GetEntity(TransformUsageFlags.Dynamic);

				AddComponent(entity, new FreeFlyProperties
				{
					Acceleration = authoring.acceleration,
					MaxSpeed = authoring.maxSpeed,
					Friction = authoring.friction,
					StopSpeed = authoring.stopSpeed
				});
				
				AddComponent(entity, new FreeFlyState());
			}
		}
	}
}
