/*
 * ECS component with one float, the longest distance checked when aiming.
 */
namespace Game.Modules.Player.Components
{
    public struct PlayerAimProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float MaxCheckDistance;
    }
}
