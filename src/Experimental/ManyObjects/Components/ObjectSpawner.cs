/*
 * ECS component holding a spawner's prefab entity, an integer grid size per axis and a float3
 * spawn offset.
 */
namespace Experimental.ManyObjects.Components
{
    public struct ObjectSpawner :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Entities.Entity Prefab;

        public global::Unity.Mathematics.int3 GridSize;

        public global::Unity.Mathematics.float3 SpawnOffset;
    }
}
