/*
 * Netcode input command with a look delta and eight held-button booleans. NextColor is an
 * InputEvent, which counts presses so a tap between ticks is not lost.
 */
namespace Game.Modules.Player.Components
{
    public struct PlayerInput :
        global::Unity.NetCode.IInputComponentData,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float2 LookDelta;

        public bool MoveForward;

        public bool MoveBackward;

        public bool MoveLeft;

        public bool MoveRight;

        public bool MoveUp;

        public bool MoveDown;

        public bool MoveFast;

        public bool Paint;

        public global::Unity.NetCode.InputEvent NextColor;
    }
}
