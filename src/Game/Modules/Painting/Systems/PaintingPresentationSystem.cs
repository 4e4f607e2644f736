using Game.Modules.Painting.Components;
using Game.Modules.Painting.Utility;
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Scenes;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Modules.Painting.Systems
{
    [UpdateInGroup(typeof(PresentationSystemGroup))]
    [BurstCompile]
    public partial struct PaintingPresentationSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // The system skips its update entirely until a PaintingConfiguration singleton exists,
            // so nothing is refreshed before the painting setup is present.
            state.RequireForUpdate<PaintingConfiguration>();
        }

        [BurstCompile]

        public void OnDestroy(ref SystemState state)
        {

        }

        /// <summary>
        /// We don't collect the material properties by default in entities graphics like this is the norm
        /// instead we do it during our own presentation system so its deterministic and we know it always runs every frame
        /// if its behind by other systems
        /// </summary>
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var configuration = SystemAPI.GetSingleton<PaintingConfiguration>();

            // we loop through to change the values on the entities here
            foreach (var (baseColor, color, spreadOrigin, spreadRadius, paintingState) 
                     in SystemAPI.Query<RefRW<MaterialPropertyBaseColor>, RefRW<MaterialPropertyPaintColor>, RefRW<MaterialPropertyPaintSpreadOrigin>, RefRW<MaterialPropertyPaintSpreadRadius>, RefRO<PaintingState>>().WithChangeFilter<PaintingState>())
            {
                // The change filter works per chunk, so unchanged entities sharing a chunk with a
                // changed one are rewritten too; the writes just copy state, so repeating them is
                // harmless.
                baseColor.ValueRW.Value = paintingState.ValueRO.BaseColor.ToLinear();
                
                // The colours are stored as Rgb24 and converted to linear float3 for the material
                // properties, as the bakers write them.
                color.ValueRW.Value = paintingState.ValueRO.Color.ToLinear();
                
                spreadOrigin.ValueRW.Value = paintingState.ValueRO.Origin;

                // Only entities with all four material properties and a PaintingState are visited.
                spreadRadius.ValueRW.Value = EaseUtility.Evaluate(configuration.SpreadEase, paintingState.ValueRO.Progress);
            }
        }
    }
}
