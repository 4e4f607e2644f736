/*
 * Turns device input into one PlayerInput per Netcode input tick for the locally owned player.
 * Frames that share an input target tick add up into one accumulator: look deltas are summed and
 * buttons are OR-ed. After each frame the running total is written into every local player's
 * PlayerInput. The system stays disabled until Initialize hands it an input provider.
 */
using Game.Modules.Player.Components;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using UnityEngine;
using UnityEngine.Scripting;

namespace Game.Modules.Input.Systems
{
    [UpdateInGroup(typeof(GhostInputSystemGroup))]
    public partial class InputGatherSystem : SystemBase
    {
        /// <summary>
        /// Scales raw look deltas, so a movement of 100 becomes 2.2.
        /// </summary>
        private const float LookMouseSensitivityBaseScale = 0.022f;

        private IInputProvider _inputProvider;
        private NetworkTick _lastInputTargetTick;
        /// <summary>
        /// Running total for the current input target tick; reset to default when a newer tick
        /// arrives.
        /// </summary>
        private PlayerInput _inputAccumulator;

        [Preserve]
        protected override void OnCreate()
        {
            RequireForUpdate<NetworkTime>();
            RequireForUpdate(SystemAPI.QueryBuilder().WithAll<PlayerInput, GhostOwnerIsLocal>().Build());
            // Stays off even once its required data exists, because OnUpdate reads _inputProvider,
            // which only Initialize sets.
            Enabled = false;
        }

        public void Initialize(IInputProvider inputProvider)
        {
            _inputProvider = inputProvider;
            Enabled = true;
        }

        protected override void OnUpdate()
        {
            // A new input target tick starts a fresh accumulator; until then every frame adds to it.
            var inputTargetTick = SystemAPI.GetSingleton<NetworkTime>().InputTargetTick;
            if (!_lastInputTargetTick.IsValid || inputTargetTick.IsNewerThan(_lastInputTargetTick))
            {
                _lastInputTargetTick = inputTargetTick;
                _inputAccumulator = default;
            }

            // Deltas are summed, so two frames of (10, 0) in one tick give (0.44, 0).
            _inputAccumulator.LookDelta += ScaleMouseLookInput(_inputProvider.Look.ReadValue<Vector2>());
            // A button held in any frame of the tick stays set for the rest of that tick.
            Set(ref _inputAccumulator.MoveForward, _inputProvider.MoveForward.IsPressed());
            Set(ref _inputAccumulator.MoveBackward, _inputProvider.MoveBackward.IsPressed());
            Set(ref _inputAccumulator.MoveLeft, _inputProvider.MoveLeft.IsPressed());
            Set(ref _inputAccumulator.MoveRight, _inputProvider.MoveRight.IsPressed());
            Set(ref _inputAccumulator.MoveUp, _inputProvider.MoveUp.IsPressed());
            Set(ref _inputAccumulator.MoveDown, _inputProvider.MoveDown.IsPressed());
            Set(ref _inputAccumulator.MoveFast, _inputProvider.MoveFast.IsPressed());
            Set(ref _inputAccumulator.Paint, _inputProvider.Paint.IsPressed());
            // Uses a one-frame press edge, recorded as an event so one press in any frame of the
            // tick reaches the tick.
            Set(ref _inputAccumulator.NextColor, _inputProvider.NextColor.WasPressedThisFrame());

            // The whole accumulator is written each frame, so the component always holds the total
            // so far for the current tick.
            foreach (var playerInput in SystemAPI.Query<RefRW<PlayerInput>>().WithAll<GhostOwnerIsLocal>())
                playerInput.ValueRW = _inputAccumulator;
        }

        private float2 ScaleMouseLookInput(Vector2 value)
        {
            return (float2)(value * LookMouseSensitivityBaseScale);
        }

        private void Set(ref bool value, bool toBeSet)
        {
            value = value || toBeSet;
        }

        private void Set(ref InputEvent value, bool toBeSet)
        {
            // Once set, later presses in the same tick leave Count at 1, so several presses in one
            // tick send one event.
            if (!value.IsSet && toBeSet)
            {
                value.Count = 1;
            }
        }
    }
}
