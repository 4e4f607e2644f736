/*
 * ECS component with the aimed-at entity and the float3 position where the aim hit.
 */
namespace Game.Modules.Player.Components
{
    public struct PlayerAimTarget :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Entities.Entity Target;

        public global::Unity.Mathematics.float3 HitPosition;
    }
}
