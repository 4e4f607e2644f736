using System;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;

namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// Per-object painting result shared by server and clients; the snapshot system copies it at
    /// each applied server tick.
    /// </summary>
    public struct PaintingState : IComponentData, IQueryTypeParameter, IEquatable<PaintingState>
    {
        /// <summary>
        /// Composite means the colour is sent as a single replicated unit rather than channel by
        /// channel.
        /// </summary>
        [GhostField(Composite = true)] public Rgb24 BaseColor;
        [GhostField(Composite = true)] public Rgb24 Color;

        // Normalized progress in the range [0, 1] representing completion ratio of painting process.
        [GhostField(Smoothing = SmoothingAction.InterpolateAndExtrapolate, MaxSmoothingDistance = 0.55f)]
        public float Progress;

        // World space origin of the painting process around which paint spreads over time.
        [GhostField(Smoothing = SmoothingAction.InterpolateAndExtrapolate)]
        public float3 Origin;

        /// Determines if the current painting process is completed based on progress.
        public bool IsCompleted => Progress >= 1.0f;

        /// <summary>
        /// All four fields take part in equality, with Progress compared exactly, so any float
        /// difference makes two states unequal.
        /// </summary>
        public bool Equals(PaintingState other)
        {
            return BaseColor.Equals(other.BaseColor) && Progress.Equals(other.Progress) &&
                   Origin.Equals(other.Origin) && Color.Equals(other.Color);
        }

        public override bool Equals(object obj)
        {
            return obj is PaintingState other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(BaseColor, Progress, Origin, Color);
        }
    }
}
