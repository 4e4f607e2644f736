using Unity.Mathematics;

namespace Game.Common
{
    public static class mathUtils
    {
        /// <summary>
        /// A framerate-independent way to use with Mathf.Lerp to smooth out movements over time (calculate alpha factor based on half-life)
        /// </summary>
        public static float expLerpFactor(float halfLife, float deltaTime)
        {
            // Zero half-life means no smoothing: jump straight to the target.
            if (halfLife == 0)
                return 1f;

            // After one half-life the factor is 0.5; after two, 0.75, whatever the frame rate.
            return 1f - math.exp2(-deltaTime / halfLife);
        }
    }
}
