/*
 * Maps a normalised time to an eased progress value for a UI Toolkit EasingMode. Evaluate clamps
 * the input and dispatches on the mode. The four Bezier-based modes solve a cubic curve
 * numerically through CubicBezier and BezierCoordinate. The sine, cubic, circ, elastic, back and
 * bounce families use closed-form formulas, several of them built as two mirrored halves joined at
 * t = 0.5.
 */
using Unity.Mathematics;
using static Unity.Mathematics.math;

namespace Game.Modules.Painting.Utility
{
    /// <summary>
    /// Runtime easing functions that replicate UI Toolkit's EasingFunction.Evaluate output.
    /// </summary>
    public static class EaseUtility
    {
        public static float Evaluate(UnityEngine.UIElements.EasingMode mode, float t)
        {
            // Every curve below assumes t in [0, 1]; for example an input of 1.3 becomes 1. Back
            // and elastic curves can still return values outside [0, 1] for interior t.
            t = saturate(t);

            switch (mode)
            {
                case UnityEngine.UIElements.EasingMode.Linear:
                    return t;

                case UnityEngine.UIElements.EasingMode.Ease:
                    // Arguments are the two inner control points (x1, y1, x2, y2); the curve's end
                    // points are fixed at (0,0) and (1,1).
                    return CubicBezier(t, 0.25f, 0.1f, 0.25f, 1f);
                case UnityEngine.UIElements.EasingMode.EaseIn:
                    return CubicBezier(t, 0.42f, 0f, 1f, 1f);
                case UnityEngine.UIElements.EasingMode.EaseOut:
                    return CubicBezier(t, 0f, 0f, 0.58f, 1f);
                case UnityEngine.UIElements.EasingMode.EaseInOut:
                    return CubicBezier(t, 0.42f, 0f, 0.58f, 1f);

                case UnityEngine.UIElements.EasingMode.EaseInSine:
                    return EaseInSine(t);
                case UnityEngine.UIElements.EasingMode.EaseOutSine:
                    return EaseOutSine(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutSine:
                    return EaseInOutSine(t);
                case UnityEngine.UIElements.EasingMode.EaseInCubic:
                    return EaseInCubic(t);
                case UnityEngine.UIElements.EasingMode.EaseOutCubic:
                    return EaseOutCubic(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutCubic:
                    return EaseInOutCubic(t);
                case UnityEngine.UIElements.EasingMode.EaseInCirc:
                    return EaseInCirc(t);
                case UnityEngine.UIElements.EasingMode.EaseOutCirc:
                    return EaseOutCirc(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutCirc:
                    return EaseInOutCirc(t);
                case UnityEngine.UIElements.EasingMode.EaseInElastic:
                    return EaseInElastic(t);
                case UnityEngine.UIElements.EasingMode.EaseOutElastic:
                    return EaseOutElastic(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutElastic:
                    return EaseInOutElastic(t);
                case UnityEngine.UIElements.EasingMode.EaseInBack:
                    return EaseInBack(t);
                case UnityEngine.UIElements.EasingMode.EaseOutBack:
                    return EaseOutBack(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutBack:
                    return EaseInOutBack(t);
                case UnityEngine.UIElements.EasingMode.EaseInBounce:
                    return EaseInBounce(t);
                case UnityEngine.UIElements.EasingMode.EaseOutBounce:
                    return EaseOutBounce(t);
                case UnityEngine.UIElements.EasingMode.EaseInOutBounce:
                    return EaseInOutBounce(t);
                // Any mode not matched above falls back to linear.
                default:
                    return t;
            }
        }

        // ---------- Sine ----------
        private static float EaseInSine(float t) => 1f - cos(t * PI * 0.5f);
        private static float EaseOutSine(float t) => sin(t * PI * 0.5f);
        /// <summary>
        /// Half a cosine period rescaled to run from 0 to 1; at t = 0.5 cos is 0, giving 0.5.
        /// </summary>
        private static float EaseInOutSine(float t) => -(cos(PI * t) - 1f) * 0.5f;

        // ---------- Cubic ----------
        private static float EaseInCubic(float t) => t * t * t;
        private static float EaseOutCubic(float t)
        {
            float f = 1f - t;
            return 1f - f * f * f;
        }
        private static float EaseInOutCubic(float t)
        {
            // Both halves meet at 0.5: the first gives 4·0.125 = 0.5, the second gives f = 1 and 1
            // − 0.5 = 0.5.
            if (t < 0.5f)
                return 4f * t * t * t;
            float f = -2f * t + 2f;
            return 1f - f * f * f * 0.5f;
        }

        // ---------- Circ ----------
        private static float EaseInCirc(float t) => 1f - sqrt(1f - t * t);
        private static float EaseOutCirc(float t)
        {
            float f = t - 1f;
            return sqrt(1f - f * f);
        }
        /// <summary>
        /// The in-circle curve is applied to 2t in the first half and mirrored in the second; at t
        /// = 0.5 both branches give 0.5.
        /// </summary>
        private static float EaseInOutCirc(float t)
        {
            if (t < 0.5f)
            {
                float u = 2f * t;
                return (1f - sqrt(1f - u * u)) * 0.5f;
            }
            float f = -2f * t + 2f;
            return (sqrt(1f - f * f) + 1f) * 0.5f;
        }

        // ---------- Elastic ----------
        private static float EaseInElastic(float t)
        {
            // The decaying-sine formula does not land exactly on 0 at t = 0, so both ends are
            // returned unchanged.
            if (t == 0f || t == 1f)
                return t;
            return -pow(2f, 10f * t - 10f) * sin((10f * t - 10.75f) * (2f * PI / 3f));
        }
        private static float EaseOutElastic(float t)
        {
            if (t == 0f || t == 1f)
                return t;
            return pow(2f, -10f * t) * sin((10f * t - 0.75f) * (2f * PI / 3f)) + 1f;
        }
        private static float EaseInOutElastic(float t)
        {
            if (t == 0f || t == 1f)
                return t;
            if (t < 0.5f)
                return -(pow(2f, 20f * t - 10f) * sin((20f * t - 11.125f) * (2f * PI / 4.5f))) * 0.5f;
            return pow(2f, -20f * t + 10f) * sin((20f * t - 11.125f) * (2f * PI / 4.5f)) * 0.5f + 1f;
        }

        // ---------- Back ----------
        private static float EaseInBack(float t)
        {
            const float s = 1.70158f;
            // The coefficient 2.70158 is s + 1, so t = 1 gives exactly 1. Small t dips below zero,
            // for example t = 0.5 gives about −0.088.
            return 2.70158f * t * t * t - s * t * t;
        }
        private static float EaseOutBack(float t)
        {
            const float s = 1.70158f;
            float f = t - 1f;
            // With f = t − 1, t = 0 gives 1 − 2.70158 + 1.70158 = 0. Values near the end overshoot
            // above 1 before settling at 1.
            return 1f + 2.70158f * f * f * f + s * f * f;
        }
        private static float EaseInOutBack(float t)
        {
            // The overshoot constant is scaled by 1.525 (about 2.595) because each half covers
            // only half the range.
            const float s = 1.70158f * 1.525f;
            if (t < 0.5f)
            {
                float f = 2f * t;
                // At t = 0.5 this gives f = 1 and 0.5, and the second branch with g = −1 also
                // gives 0.5.
                return f * f * ((s + 1f) * f - s) * 0.5f;
            }
            float g = 2f * t - 2f;
            return (g * g * ((s + 1f) * g + s) + 2f) * 0.5f;
        }

        // ---------- Bounce ----------
        private static float EaseInBounce(float t) => 1f - EaseOutBounce(1f - t);
        /// <summary>
        /// Four parabolas with boundaries at 1/2.75, 2/2.75 and 2.5/2.75. Since 2.75² = 7.5625, the
        /// first arc reaches exactly 1 at its boundary. Later arcs dip to 0.75, 0.9375 and 0.984375
        /// at their centres, and t = 1 gives 0.015625 + 0.984375 = 1.
        /// </summary>
        private static float EaseOutBounce(float t)
        {
            const float n1 = 7.5625f;
            const float d1 = 2.75f;
            if (t < 1f / d1)
                return n1 * t * t;
            if (t < 2f / d1)
            {
                t -= 1.5f / d1;
                return n1 * t * t + 0.75f;
            }
            if (t < 2.5f / d1)
            {
                t -= 2.25f / d1;
                return n1 * t * t + 0.9375f;
            }
            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
        private static float EaseInOutBounce(float t)
        {
            // The first half is the in-bounce on 2t scaled into [0, 0.5], and the second is the
            // out-bounce on 2t − 1 shifted into [0.5, 1].
            return t < 0.5f
                ? (1f - EaseOutBounce(1f - 2f * t)) * 0.5f
                : (1f + EaseOutBounce(2f * t - 1f)) * 0.5f;
        }

        // ---------- CubicBezier ----------
        private static float CubicBezier(float x, float x1, float y1, float x2, float y2)
        {
            // Finds the curve parameter whose x equals the input, then returns that parameter's y.
            // Bisection relies on x rising with the parameter, which holds for the control
            // x-values in [0, 1] used above.
            if (x <= 0f)
                return 0f;
            if (x >= 1f)
                return 1f;

            float t0 = 0f, t1 = 1f;
            float guess = x;
            // Twelve halvings narrow the parameter to within 1/4096. Example, EaseIn at x = 0.3:
            // the first midpoint 0.5 has x ≈ 0.6575 > 0.3, so the upper bound drops to 0.5.
            for (int i = 0; i < 12; i++)
            {
                guess = (t0 + t1) * 0.5f;
                float bx = BezierCoordinate(guess, x1, x2);
                if (bx < x) t0 = guess; else t1 = guess;
            }
            return BezierCoordinate(guess, y1, y2);
        }

        private static float BezierCoordinate(float t, float p1, float p2)
        {
            float it = 1f - t;
            // One axis of a cubic Bernstein curve with P0 = 0 and P3 = 1; the same function serves
            // for both x and y.
            return 3f * it * it * t * p1 + 3f * it * t * t * p2 + t * t * t;
        }
    }
}
