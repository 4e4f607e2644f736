/*
 * Owns the project-wide input action maps and switches the game between four input modes. Each
 * mode decides which of the UI, Session and Gameplay maps are on, whether the UI input module and
 * navigation events run, and whether the cursor is locked and hidden. It remembers where the mouse
 * was before locking so it can put it back later. A device hotplug callback re-applies the current
 * mode until Dispose removes it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace Game.Modules.Input
{
    public class InputService : IInputProvider, IDisposable
    {
        /// <summary>
        /// Starts at None, so the constructor's first ActivateInputMode call locks the cursor and
        /// disables every map.
        /// </summary>
        private InputMode _mode;
        private readonly EventSystem _eventSystem;
        private readonly InputSystemUIInputModule _inputSystemUIInputModule;
        /// <summary>
        /// Mouse position recorded on entering None, read and cleared when UI next unlocks the
        /// cursor.
        /// </summary>
        private Vector2? _savedMousePosition;

        public event Action OpenSessionMenuRequested;

        public InputMode Mode
        {
            get => _mode;
            // Setting the mode it already has does nothing, so nothing is re-applied and no cursor
            // warp happens.
            set
            {
                if (_mode == value)
                    return;

                _mode = value;
                ActivateInputMode(_mode);
            }
        }

        public InputActionMap UI { get; }

        public InputActionMap Session { get; }
        public InputAction Menu { get; }

        public InputActionMap Gameplay { get; }
        public InputAction Look { get; }
        public InputAction MoveForward { get; }
        public InputAction MoveBackward { get; }
        public InputAction MoveLeft { get; }
        public InputAction MoveRight { get; }
        public InputAction MoveUp { get; }
        public InputAction MoveDown { get; }
        public InputAction MoveFast { get; }
        public InputAction Paint { get; }
        public InputAction NextColor { get; }

        public InputService(
            EventSystem eventSystem,
            InputSystemUIInputModule inputSystemUIInputModule
        )
        {
            _eventSystem = eventSystem;
            _inputSystemUIInputModule = inputSystemUIInputModule;

            // Every action is looked up here once; passing true makes a missing map or action
            // throw now instead of failing later on first use.
            InputActionAsset inputActionAsset = InputSystem.actions
                ?? throw new InvalidOperationException("Project-wide input actions are not configured.");

            UI = inputActionAsset.FindActionMap("UI", true);

            Session = inputActionAsset.FindActionMap("Session", true);
            Menu = Session.FindAction("Menu", true);

            Gameplay = inputActionAsset.FindActionMap("Gameplay", true);
            Look = Gameplay.FindAction("Look", true);
            MoveForward = Gameplay.FindAction("MoveForward", true);
            MoveBackward = Gameplay.FindAction("MoveBackward", true);
            MoveLeft = Gameplay.FindAction("MoveLeft", true);
            MoveRight = Gameplay.FindAction("MoveRight", true);
            MoveUp = Gameplay.FindAction("MoveUp", true);
            MoveDown = Gameplay.FindAction("MoveDown", true);
            MoveFast = Gameplay.FindAction("MoveFast", true);
            Paint = Gameplay.FindAction("Paint", true);
            NextColor = Gameplay.FindAction("NextColor", true);

            // Keeps a reference to this instance inside the input system until Dispose
            // unsubscribes it.
            InputSystem.onDeviceChange += OnInputSystemDeviceChanged;
            ActivateInputMode(Mode);
        }

        /// <summary>
        /// Re-applying the mode rebuilds the GameplayUI device list, so a newly added keyboard or
        /// gamepad gets gameplay input and a removed one is dropped.
        /// </summary>
        private void OnInputSystemDeviceChanged(InputDevice device, InputDeviceChange change)
        {
            switch (change)
            {
                case InputDeviceChange.Added:
                case InputDeviceChange.Removed:
                case InputDeviceChange.Disconnected:
                case InputDeviceChange.Reconnected:
                    ActivateInputMode(Mode);
                    break;
            }
        }

        private void ActivateInputMode(InputMode inputMode)
        {
            switch (inputMode)
            {
                case InputMode.None:
                    {
                        _inputSystemUIInputModule.enabled = false;
                        _eventSystem.sendNavigationEvents = false;

                        UI.Disable();

                        Session.Disable();

                        Gameplay.Disable();
                        // A null device list lets the map bind to every device again, undoing the
                        // pointer filter set by GameplayUI.
                        Gameplay.devices = null;

                        // Remembers where a free pointer was so returning to UI can put it back; a
                        // cursor already locked, or no mouse, keeps the position saved before.
                        if (Cursor.lockState != CursorLockMode.Locked && Mouse.current != null)
                        {
                            _savedMousePosition = new Vector2(Mouse.current.position.x.value, Mouse.current.position.y.value);
                        }

                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                        break;
                    }

                case InputMode.UI:
                    {
                        _inputSystemUIInputModule.enabled = true;
                        _eventSystem.sendNavigationEvents = true;

                        UI.Enable();

                        Session.Disable();

                        Gameplay.Disable();
                        Gameplay.devices = null;

                        // Warps only when leaving a locked cursor. Gameplay locks without saving a
                        // position, so UI after Gameplay goes to a position saved by an earlier
                        // None, or else to the screen centre, e.g. (960, 540) on 1920×1080.
                        if (Cursor.lockState == CursorLockMode.Locked)
                        {
                            Mouse.current?.WarpCursorPosition(_savedMousePosition ?? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
                            // Cleared once used, so a later unlock without a fresh save goes to
                            // the centre.
                            _savedMousePosition = null;
                        }

                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                        break;
                    }

                case InputMode.Gameplay:
                    {
                        _inputSystemUIInputModule.enabled = false;
                        _eventSystem.sendNavigationEvents = false;

                        UI.Disable();

                        Session.Enable();

                        Gameplay.Enable();
                        Gameplay.devices = null;

                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                        break;
                    }

                case InputMode.GameplayUI:
                    {
                        _inputSystemUIInputModule.enabled = true;
                        _eventSystem.sendNavigationEvents = true;

                        UI.Enable();

                        Session.Disable();

                        Gameplay.Enable();
                        // Gameplay only sees non-pointer devices, so the mouse is left to the UI
                        // while keyboard and gamepad actions still move the player; the list is
                        // taken when the mode is applied.
                        Gameplay.devices = InputSystem.devices
                            .Where(device => device is not Pointer)
                            .ToArray();

                        // Always centres the cursor here and leaves any saved position untouched
                        // for a later UI switch.
                        if (Cursor.lockState == CursorLockMode.Locked)
                        {
                            Mouse.current?.WarpCursorPosition(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
                        }

                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                        break;
                    }

                default:
                    // Undefined enum values cast into InputMode end here instead of leaving the
                    // maps in their previous state.
                    throw new ArgumentOutOfRangeException(nameof(inputMode), inputMode, null);
            }
        }

        /// <summary>
        /// Only unsubscribes; the action maps stay in whatever state the last mode left them.
        /// </summary>
        public void Dispose()
        {
            InputSystem.onDeviceChange -= OnInputSystemDeviceChanged;
        }

        public enum InputMode
        {
            None = 0,
            UI = 1,
            Gameplay = 2,
            GameplayUI = 3,
        }
    }

}
