/*
 * Bakes inspector-set painting tuning values into a single PaintingConfiguration component on this
 * object's entity. Every field is copied through unchanged except the paint time. The paint time
 * is given in seconds and is turned into a progress rate per second.
 */
using Game.Modules.Painting.Attributes;
using Game.Modules.Painting.Components;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UIElements;

namespace Game.Modules.Painting.Authoring
{
    public class PaintingConfigurationAuthoring : MonoBehaviour
    {
        /// <summary>
        /// This is the time, in seconds, for progress to go from 0 to 1 at full rate. It is baked
        /// as its reciprocal, so 0.5 becomes a rate of 2 per second, and 0 gives an infinite float
        /// rate.
        /// </summary>
        public float paintTime = 1.0f;
        public float progressRateAttackHalfLife = 0.5f;
        public float progressRateDecayHalfLife = 0.5f;
        public float progressMinimumRate = 0.01f;
        /// <summary>
        /// The EasingPreview attribute gives this field the attribute's default preview height of
        /// 64.
        /// </summary>
        [EasingPreview] public EasingMode paintSpreadEase = EasingMode.Linear;
        public float paintOriginConvergenceHalfLife = 0.5f;

        public float autoFinishProgressThreshold = 0.75f;
        public float autoFinishProgressRateMultiplier = 0.5f;

        private class PaintingConfigurationAuthoringBaker : Baker<PaintingConfigurationAuthoring>
        {
            public override void Bake(PaintingConfigurationAuthoring authoring)
            {
                var entity = GetEntity(TransformUsageFlags.Dynamic);
                AddComponent(entity, new PaintingConfiguration
                {
                    ProgressRate = 1.0f / authoring.paintTime,
                    ProgressRateAttackHalfLife = authoring.progressRateAttackHalfLife,
                    ProgressRateDecayHalfLife = authoring.progressRateDecayHalfLife,
                    MinimumProgressRate = authoring.progressMinimumRate,
                    SpreadEase = authoring.paintSpreadEase,
                    OriginConvergenceHalfLife = authoring.paintOriginConvergenceHalfLife,
                    AutoFinishProgressThreshold = authoring.autoFinishProgressThreshold,
                    AutoFinishProgressRateMultiplier = authoring.autoFinishProgressRateMultiplier
                });
            }
        }
    }
}
