/*
 * A networked, enableable component that holds a painting in progress: the painter, a painted
 * flag, the target position and the progress rate. Each of these is replicated as a ghost field,
 * together with the enabled bit. Equality and hashing ignore IsPainted, so two values that differ
 * only in that flag compare equal.
 */
using System;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;

namespace Game.Modules.Painting.Components
{
    /// <summary>
    /// The enabled state is replicated as well, so clients see when the process is switched on or
    /// off.
    /// </summary>
    [GhostEnabledBit]
    public struct PaintingProcess : IComponentData, IQueryTypeParameter, IEnableableComponent,
        IEquatable<PaintingProcess>
    {
        [GhostField] public Entity Painter;
        [GhostField] public bool IsPainted;
        [GhostField] public float3 TargetPosition;
        [GhostField] public float ProgressRate;

        public bool Equals(PaintingProcess other)
        {
            return Painter.Equals(other.Painter) && TargetPosition.Equals(other.TargetPosition) &&
                   ProgressRate.Equals(other.ProgressRate);
        }

        public override bool Equals(object obj)
        {
            return obj is PaintingProcess other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Painter, TargetPosition, ProgressRate);
        }
    }
}
