using Unity.Jobs.LowLevel.Unsafe;
using Unity.Burst;
using UnityEngine;

namespace Game.Modules.Player.Components
{
    public struct PlayerAimProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float MaxCheckDistance;
    }
}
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
namespace Game.Modules.Player.Components
{
    public struct PlayerIdentity :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        /// <summary>
        /// FixedString128Bytes holds at most 125 UTF-8 bytes, because 128 bytes include the length
        /// and a terminator. Longer names do not fit.
        /// </summary>
        [global::Unity.NetCode.GhostField]
        public global::Unity.Collections.FixedString128Bytes Name;
    }
}
namespace Game.Modules.Player.Components
{
    /// <summary>
    /// As IInputComponentData, this struct is sampled on the client and replayed per tick on the
    /// server and during prediction.
    /// </summary>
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

        /// <summary>
        /// An InputEvent counts presses, so a single press switches colour once even when a tick is
        /// resent or replayed.
        /// </summary>
        public global::Unity.NetCode.InputEvent NextColor;
    }
}
namespace Game.Modules.Player.Components
{
    public struct PlayerPaintingColor :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        [global::Unity.NetCode.GhostField(
            Composite = true
        )]
        public global::Game.Modules.Painting.Rgb24 Value;
    }
}
namespace Game.Modules.Player.Movement.FreeFly.Components
{
    public struct FreeFlyProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float Acceleration;

        public float MaxSpeed;

        public float Friction;

        public float StopSpeed;
    }
}
namespace Game.Modules.Player.Movement.FreeFly.Components
{
    public struct FreeFlyState :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        /// <summary>
        /// Quantization = 0 sends the angles as full floats. Quantizing them would make the view
        /// angle jump slightly on every correction.
        /// </summary>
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
