using System;
using Unity.Jobs.LowLevel.Unsafe;
using Unity.Burst;
using UnityEngine;

using System.Runtime.CompilerServices;
/// <summary>
/// The read result is thrown away; only the access to BurstCompiler.Options matters.
/// </summary>
internal static class dd
{
    /// <summary>
    /// AfterAssembliesLoaded runs this once, before any scene loads, so Burst options are first
    /// touched before jobs are scheduled.
    /// </summary>
    [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
    static void Initialize()
    {
        var t = BurstCompiler.Options;

    }
}
namespace Experimental.ManyObjects.Components
{
    /// <summary>
    /// Spawner settings: Prefab is the entity copied and GridSize gives the count per axis, so a
    /// grid of int3(10, 10, 10) yields 1000 copies.
    /// </summary>
    public struct ObjectSpawner :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Entities.Entity Prefab;

        public global::Unity.Mathematics.int3 GridSize;

        public global::Unity.Mathematics.float3 SpawnOffset;
    }
}
namespace Game.Modules.Application
{
    public static class ApplicationConstants
    {
        /// <summary>
        /// Used when no port is given; it must fit a ushort, which is 0 to 65535.
        /// </summary>
        public const ushort DefaultServerPort = 7979;
    }

    /// <summary>
    /// The values are bit flags, so a new category must take the next free bit (1 &lt;&lt; 1 = 2)
    /// to stay combinable with Session.
    /// </summary>
    public enum ApplicationFailureCategory
    {
        Uncategorized = 0,
        Session = 1 << 0
    }

    /// <summary>
    /// The values are implicit, from Initializing = 0 to StoppingSession = 4. Inserting an entry
    /// renumbers every later one, which breaks any stored or compared integer.
    /// </summary>
    public enum ApplicationStatus
    {
        Initializing = 0,
        Idle,
        StartingSession,
        InSession,
        StoppingSession
    }
}
namespace Game.Modules.Core.State
{
    /// <summary>
    /// A Changed handler receives the new value, so a reader does not need to query Current again.
    /// </summary>
    public interface IStateProvider<out T>
    {
        T Current { get; }
        event Action<T> Changed;
    }
}
namespace Game.Modules.Input
{
    /// <summary>
    /// Each action is read by the code that fills PlayerInput. A new binding needs a matching field
    /// there before it can affect the simulation.
    /// </summary>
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
namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// The string must match the shader property name exactly. Otherwise Entities Graphics has no
    /// per-entity value to override, and the material default is shown.
    /// </summary>
    [global::Unity.Rendering.MaterialProperty(
        "_BaseColor"
    )]
    public struct MaterialPropertyBaseColor :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float3 Value;
    }
}
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintColor"
    )]
    public struct MaterialPropertyPaintColor :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float3 Value;
    }
}
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintSpreadOrigin"
    )]
    public struct MaterialPropertyPaintSpreadOrigin :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.float3 Value;
    }
}
namespace Game.Modules.Painting.Components
{
    [global::Unity.Rendering.MaterialProperty(
        "_PaintSpreadRadius"
    )]
    public struct MaterialPropertyPaintSpreadRadius :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float Value;
    }
}
namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// The half-life fields are times for a value to close half its remaining gap. A smaller value
    /// therefore means a faster approach.
    /// </summary>
    public struct PaintingConfiguration :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float ProgressRate;

        public float ProgressRateAttackHalfLife;

        public float ProgressRateDecayHalfLife;

        public float MinimumProgressRate;

        public global::UnityEngine.UIElements.EasingMode SpreadEase;

        public float OriginConvergenceHalfLife;

        /// <summary>
        /// Once progress passes this threshold, the rate multiplier applies so that the spread
        /// finishes instead of crawling to the end.
        /// </summary>
        public float AutoFinishProgressThreshold;

        public float AutoFinishProgressRateMultiplier;
    }
}
namespace Game.Modules.Painting.Components
{
    public struct PaintingProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Mathematics.AABB BoundingBox;
    }
}
namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// GhostEnabledBit replicates the enabled state as well as the fields, so a disabled request on
    /// the server also reads as disabled on clients.
    /// </summary>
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

        /// <summary>
        /// Composite = true sends the colour channels under one change bit, so the whole colour is
        /// sent whenever any channel changes.
        /// </summary>
        [global::Unity.NetCode.GhostField(
            Composite = true
        )]
        public global::Game.Modules.Painting.Rgb24 Color;
    }
}
namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// Tick records the network tick the Process and State values belong to, so they can be matched
    /// against a server snapshot.
    /// </summary>
    public struct PaintingSnapshotData :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.NetCode.NetworkTick Tick;

        public global::Game.Modules.Painting.Components.PaintingProcess Process;

        public global::Game.Modules.Painting.Components.PaintingState State;
    }
}
