/*
 * Painting tuning in one ECS component. It holds a progress rate with attack and decay half-lives
 * and a minimum, a UI Toolkit spread easing, an origin convergence half-life, and auto-finish
 * threshold and multiplier.
 */
namespace Game.Modules.Painting.Components
{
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

        public float AutoFinishProgressThreshold;

        public float AutoFinishProgressRateMultiplier;
    }
}
