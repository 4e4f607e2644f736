/*
 * Bakes a player GameObject into a dynamic ECS entity. The entity gets identity, input, aim
 * settings and target, a default cyan painting color, and a painting request component.
 */
using Game.Modules.Painting;
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Unity.Entities;
using UnityEngine;

namespace Game.Modules.Player.Authoring
{
	public class PlayerAuthoring : MonoBehaviour
	{
		public float aimMaxCheckDistance = 50.0f;
		
		private class PlayerAuthoringBaker : Baker<PlayerAuthoring>
		{
			public override void Bake(PlayerAuthoring authoring)
			{
				var entity = GetEntity(TransformUsageFlags.Dynamic);

				AddComponent(entity, new PlayerIdentity
				{
					Name = "PlayerPrefab"
				});
				
				AddComponent(entity, new PlayerInput());

				AddComponent(entity, new PlayerAimProperties()
				{
					MaxCheckDistance = authoring.aimMaxCheckDistance
				});
				
				AddComponent(entity, new PlayerAimTarget());

				AddComponent(entity, new PlayerPaintingColor
				{
					Value = new Rgb24(0, 255, 255)
				});
				
				AddComponent(entity, new PaintingRequest());
				// The request component is present on the entity but starts disabled, so queries
				// that need it skip the entity until it is enabled.
				SetComponentEnabled<PaintingRequest>(entity, false);
			}
		}
	}
}
