/*
 * Enableable ECS component that Netcode replicates, including its enabled bit. It carries three
 * ghost fields: target entity, target position and an Rgb24 colour. Composite gives the colour one
 * change bit for all its parts.
 */
namespace Game.Modules.Painting.Components
{
    [global::Unity.NetCode.GhostEnabledBit]
    public struct PaintingRequest :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter,
        global::Unity.Entities.IEnableableComponent
    {
        [global::Unity.NetCode.GhostField]
        public global::Unity.Entities.Entity Target;

        [global::Unity.NetCode.GhostField]
        public global::Unity.Mathematics.float3 TargetPosition;

        [global::Unity.NetCode.GhostField(
            Composite = true
        )]
        public global::Game.Modules.Painting.Rgb24 Color;
    }
}
