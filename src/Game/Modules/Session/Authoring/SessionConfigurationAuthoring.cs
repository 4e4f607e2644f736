/*
 * Bakes a scene object's player prefab reference into a SessionConfiguration component, so runtime
 * systems can read that prefab as an entity.
 */
using Game.Modules.Session.Components;
using Unity.Core;
using Unity.Entities;
using UnityEngine;

namespace Game.Modules.Session.Authoring
{
    public class SessionConfigurationAuthoring : MonoBehaviour
    {
        public GameObject playerPrefab;

        private class SessionConfigurationAuthoringBaker : Baker<SessionConfigurationAuthoring>
        {
            public override void Bake(SessionConfigurationAuthoring authoring)
            {
                Entity entity = GetEntity(TransformUsageFlags.None);
                
                SessionConfiguration component = default;
                // The prefab GameObject is converted to its own baked entity, and only that Entity
                // handle is stored in the component.
                component.PlayerPrefab = GetEntity(authoring.playerPrefab, TransformUsageFlags.None);
                
                AddComponent(entity, component);
            }
        }
    }
}
