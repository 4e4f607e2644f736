/*
 * Input System actions the player uses. There is one for looking and six for moving forward,
 * backward, left, right, up and down. There is also one each for moving fast, painting and
 * switching to the next colour.
 */
namespace Game.Modules.Input
{
    public interface IInputProvider
    {
        global::UnityEngine.InputSystem.InputAction Look { get; }

        global::UnityEngine.InputSystem.InputAction MoveForward { get; }

        global::UnityEngine.InputSystem.InputAction MoveBackward { get; }

        global::UnityEngine.InputSystem.InputAction MoveLeft { get; }

        global::UnityEngine.InputSystem.InputAction MoveRight { get; }

        global::UnityEngine.InputSystem.InputAction MoveUp { get; }

        global::UnityEngine.InputSystem.InputAction MoveDown { get; }

        global::UnityEngine.InputSystem.InputAction MoveFast { get; }

        global::UnityEngine.InputSystem.InputAction Paint { get; }

        global::UnityEngine.InputSystem.InputAction NextColor { get; }
    }
}
