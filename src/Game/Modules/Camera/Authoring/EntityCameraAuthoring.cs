/*
 * Baking turns a GameObject that has this component into an entity tagged EntityCamera with
 * Renderable transform usage, which gives it the LocalToWorld that CameraSystem reads.
 */
using Game.Modules.Camera.Components;
using Unity.Entities;
using UnityEngine;

namespace Game.Modules.Camera.Authoring
{
    public class EntityCameraAuthoring : MonoBehaviour
    {
        private class EntityCameraAuthoringBaker : Baker<EntityCameraAuthoring>
        {
            public override void Bake(EntityCameraAuthoring authoring)
            {
                var entity = GetEntity(TransformUsageFlags.Renderable);
                AddComponent<EntityCamera>(entity);
            }
        }
    }
}
