// Stand-in for UnityEngine.UIElements.Experimental: value animations advanced by UI frames, and Easing curves.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements.Experimental
{
    public interface IExperimentalFeatures
    {
        ITransitionAnimations animation { get; }
    }

    public interface ITransitionAnimations
    {
        ValueAnimation<float> Start(float from, float to, int durationMs, Action<VisualElement, float> onValueChanged);
        ValueAnimation<float> Start(Func<VisualElement, float> fromValueGetter, float to, int durationMs, Action<VisualElement, float> onValueChanged);
    }

    public struct AnimationDescription
    {
        public Func<float, float> easing;
        public int durationMs;
        public Action<VisualElement, float> callback;
    }

    public interface IValueAnimation
    {
        void Start();
    }

    internal interface IValueAnimationUpdate { void Tick(float dtMs); }

    public sealed class ValueAnimation<T> : IValueAnimation, IValueAnimationUpdate
    {
        float m_ElapsedMs;
        public int durationMs { get; set; }
        public Func<float, float> easingCurve { get; set; } = Easing.OutQuad;
        public bool isRunning { get; private set; }
        public Action onAnimationCompleted { get; set; }
        public Func<T, T, float, T> interpolator { get; set; }
        public Func<VisualElement, T> initialValue { get; set; }
        public Action<VisualElement, T> valueUpdated { get; set; }
        public T from { get; set; }
        public T to { get; set; }
        public VisualElement owner { get; private set; }

        public static ValueAnimation<T> Create(VisualElement e, Func<T, T, float, T> interpolator)
            => new ValueAnimation<T> { owner = e, interpolator = interpolator };

        public ValueAnimation<T> Ease(Func<float, float> easing) { easingCurve = easing; return this; }
        public ValueAnimation<T> OnCompleted(Action callback) { onAnimationCompleted = callback; return this; }

        public void Start()
        {
            if (initialValue != null && owner != null) from = initialValue(owner);
            m_ElapsedMs = 0;
            if (!isRunning) { isRunning = true; UIRuntime.AddAnimation(this); }
            Apply(0);
        }

        public void Stop()
        {
            if (!isRunning) return;
            isRunning = false;
            UIRuntime.RemoveAnimation(this);
            onAnimationCompleted?.Invoke();
        }

        void Apply(float t)
        {
            var eased = easingCurve != null ? easingCurve(t) : t;
            valueUpdated?.Invoke(owner, interpolator(from, to, eased));
        }

        void IValueAnimationUpdate.Tick(float dtMs)
        {
            if (!isRunning) return;
            m_ElapsedMs += dtMs;
            var t = durationMs <= 0 ? 1f : Math.Clamp(m_ElapsedMs / durationMs, 0f, 1f);
            Apply(t);
            if (t >= 1f && isRunning) Stop();
        }
    }

    /// <summary>
    /// Unity's Easing also offers Step, InQuad, InOutQuad, InPower, OutPower and InOutPower. This
    /// stub defines none of them, so code that calls them will not compile against it.
    /// </summary>
    public static class Easing
    {
        const float HalfPi = MathF.PI / 2;
        public static float Linear(float t) => t;
        public static float InSine(float t) => MathF.Sin(HalfPi * (t - 1)) + 1;
        public static float OutSine(float t) => MathF.Sin(t * HalfPi);
        public static float InOutSine(float t) => (MathF.Sin(MathF.PI * (t - 0.5f)) + 1) * 0.5f;
        public static float OutQuad(float t) => t * (2 - t);
        public static float InCubic(float t) => t * t * t;
        public static float OutCubic(float t) { t -= 1; return t * t * t + 1; }
        public static float InOutCubic(float t) { t *= 2; if (t < 1) return 0.5f * t * t * t; t -= 2; return 0.5f * (t * t * t + 2); }
        public static float InBounce(float t) => 1 - OutBounce(1 - t);
        public static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
        public static float InOutBounce(float t) => t < 0.5f ? InBounce(t * 2) * 0.5f : OutBounce(t * 2 - 1) * 0.5f + 0.5f;
        public static float InElastic(float t) => t == 0 ? 0 : t == 1 ? 1 : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((t * 10 - 10.75f) * (2 * MathF.PI / 3));
        public static float OutElastic(float t) => t == 0 ? 0 : t == 1 ? 1 : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * (2 * MathF.PI / 3)) + 1;
        public static float InOutElastic(float t) => t < 0.5f ? InElastic(t * 2) * 0.5f : OutElastic(t * 2 - 1) * 0.5f + 0.5f;
        public static float InBack(float t) { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
        public static float OutBack(float t) => 1 - InBack(1 - t);
        public static float InOutBack(float t) => t < 0.5f ? InBack(t * 2) * 0.5f : OutBack(t * 2 - 1) * 0.5f + 0.5f;
        public static float InCirc(float t) => -(MathF.Sqrt(1 - t * t) - 1);
        public static float OutCirc(float t) { t -= 1; return MathF.Sqrt(1 - t * t); }
        public static float InOutCirc(float t) { t *= 2; if (t < 1) return -0.5f * (MathF.Sqrt(1 - t * t) - 1); t -= 2; return 0.5f * (MathF.Sqrt(1 - t * t) + 1); }

        static float Bezier(float t, float x1, float y1, float x2, float y2)
        {
            float lo = 0, hi = 1, u = t;
            for (var i = 0; i < 30; i++)
            {
                u = (lo + hi) / 2;
                var x = 3 * (1 - u) * (1 - u) * u * x1 + 3 * (1 - u) * u * u * x2 + u * u * u;
                if (x < t) lo = u; else hi = u;
            }
            return 3 * (1 - u) * (1 - u) * u * y1 + 3 * (1 - u) * u * u * y2 + u * u * u;
        }

        internal static float Evaluate(EasingMode mode, float t) => mode switch
        {
            EasingMode.Linear => t,
            EasingMode.Ease => Bezier(t, 0.25f, 0.1f, 0.25f, 1f),
            EasingMode.EaseIn => Bezier(t, 0.42f, 0f, 1f, 1f),
            EasingMode.EaseOut => Bezier(t, 0f, 0f, 0.58f, 1f),
            EasingMode.EaseInOut => Bezier(t, 0.42f, 0f, 0.58f, 1f),
            EasingMode.EaseInSine => InSine(t), EasingMode.EaseOutSine => OutSine(t), EasingMode.EaseInOutSine => InOutSine(t),
            EasingMode.EaseInCubic => InCubic(t), EasingMode.EaseOutCubic => OutCubic(t), EasingMode.EaseInOutCubic => InOutCubic(t),
            EasingMode.EaseInCirc => InCirc(t), EasingMode.EaseOutCirc => OutCirc(t), EasingMode.EaseInOutCirc => InOutCirc(t),
            EasingMode.EaseInElastic => InElastic(t), EasingMode.EaseOutElastic => OutElastic(t), EasingMode.EaseInOutElastic => InOutElastic(t),
            EasingMode.EaseInBack => InBack(t), EasingMode.EaseOutBack => OutBack(t), EasingMode.EaseInOutBack => InOutBack(t),
            EasingMode.EaseInBounce => InBounce(t), EasingMode.EaseOutBounce => OutBounce(t), EasingMode.EaseInOutBounce => InOutBounce(t),
            _ => t,
        };
    }
}

namespace UnityEngine.UIElements
{
    using Experimental;

    public partial class VisualElement
    {
        ValueAnimation<T> StartAnimation<T>(Func<T, T, float, T> lerp, T from, T to, int durationMs, Action<VisualElement, T> onValueChanged)
        {
            var a = ValueAnimation<T>.Create(this, lerp);
            a.from = from; a.to = to; a.durationMs = durationMs; a.valueUpdated = onValueChanged;
            a.Start();
            return a;
        }
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        ValueAnimation<float> ITransitionAnimations.Start(float from, float to, int durationMs, Action<VisualElement, float> onValueChanged)
            => StartAnimation(Lerp, from, to, durationMs, onValueChanged);
        /// <summary>
        /// The getter runs only once, here, and its result becomes a fixed from. Unity instead
        /// stores the getter as initialValue, so each Start reads the element's current value
        /// again. Restarting this animation replays the first value.
        /// </summary>
        ValueAnimation<float> ITransitionAnimations.Start(Func<VisualElement, float> fromValueGetter, float to, int durationMs, Action<VisualElement, float> onValueChanged)
            => StartAnimation(Lerp, fromValueGetter(this), to, durationMs, onValueChanged);
    }
}
