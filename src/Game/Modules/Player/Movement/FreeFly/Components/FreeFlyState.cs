/*
 * Replicated free-fly state: look angles in degrees, position and velocity. Quantization = 0 sends
 * LookDegrees unquantized at full float precision, while the other two use default quantization.
 */
namespace Game.Modules.Player.Movement.FreeFly.Components
{
    public struct FreeFlyState :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        [global::Unity.NetCode.GhostField(
            Quantization = 0
        )]
        public global::Unity.Mathematics.float2 LookDegrees;

        [global::Unity.NetCode.GhostField]
        public global::Unity.Mathematics.float3 Position;

        [global::Unity.NetCode.GhostField]
        public global::Unity.Mathematics.float3 Velocity;
    }
}
