/*
 * Bakes an authoring GameObject into an entity carrying an ObjectSpawner component, which
 * ObjectSpawnerSystem reads at runtime. The baker converts the prefab reference into an entity and
 * turns the grid size and offset into math types.
 */
using Experimental.ManyObjects.Components;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace Experimental.ManyObjects.Authoring
{
    public class ObjectSpawnerAuthoring : MonoBehaviour
    {
        public Transform prefab;
        /// <summary>
        /// Defaults to one object per axis. A zero or negative value on any axis spawns nothing.
        /// </summary>
        public Vector3Int gridSize = new Vector3Int(1, 1, 1);
        public Vector3 spawnOffset = new Vector3(1, 1, 1);

        private class ObjectSpawnerBaker : Baker<ObjectSpawnerAuthoring>
        {
            public override void Bake(ObjectSpawnerAuthoring authoring)
            {
                Entity entity = GetEntity(TransformUsageFlags.Dynamic);
                AddComponent(entity, new ObjectSpawner
                {
                    Prefab = GetEntity(authoring.prefab, TransformUsageFlags.Dynamic),
                    GridSize = new int3(authoring.gridSize.x, authoring.gridSize.y, authoring.gridSize.z),
                    SpawnOffset = authoring.spawnOffset
                });
            }
        }
    }
}
