/*
 * Spawns a 3D grid of prefab instances for each entity that has both ObjectSpawner and
 * LocalToWorld. Each instance sits at the spawner's world position plus SpawnOffset scaled per
 * axis by its grid index, and gets a color seeded from that index. All changes are recorded in one
 * command buffer and played back after the query ends. Each spawner then loses its ObjectSpawner
 * component, so it spawns only once.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using Experimental.ManyObjects.Components;

namespace Experimental.ManyObjects.Systems
{
    [BurstCompile]
    public partial struct ObjectSpawnerSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // OnUpdate runs only while at least one ObjectSpawner entity exists.
            state.RequireForUpdate<ObjectSpawner>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            Debug.Log("Spawning Objects");

            var total = 0;

            EntityCommandBuffer ecb = new(Allocator.Temp);

            foreach (var (spawner, transform, entity) in SystemAPI.Query<ObjectSpawner, LocalToWorld>().WithEntityAccess())
            {
                var position = transform.Position;
                
                for (var x = 0; x < spawner.GridSize.x; x++)
                {
                    for (var y = 0; y < spawner.GridSize.y; y++)
                    {
                        for (var z = 0; z < spawner.GridSize.z; z++)
                        {
                            var newEntity = ecb.Instantiate(spawner.Prefab);
                            
                            var index3d = new int3(x, y, z);

                            // Scaling is component-wise. With offset (1,2,1) and index (2,0,1),
                            // the instance lands at position + (2,0,1).
                            LocalTransform newTransform = LocalTransform.FromPosition(position + spawner.SpawnOffset * index3d);
                            ecb.SetComponent(newEntity, new LocalToWorld { Value = newTransform.ToMatrix() });
                            // After this, the LocalToWorld written above is the instance's only
                            // transform component.
                            ecb.RemoveComponent<LocalTransform>(newEntity);

                            // Seeding from the grid index gives a cell the same color on every run
                            // and under every spawner.
                            var random = Unity.Mathematics.Random.CreateFromIndex((uint)math.hash(index3d));
                            ecb.SetComponent(newEntity, new URPMaterialPropertyBaseColor {Value = new float4(random.NextFloat(), random.NextFloat(), random.NextFloat(), 1)});

                            total++;
                        }
                    }
                }
                ecb.RemoveComponent<ObjectSpawner>(entity);
            }

            ecb.Playback(state.EntityManager);
            ecb.Dispose();

            Debug.Log($"Spawned {total}");
        }
    }
}
