// Stand-in for UnityEngine.Time, Screen, Cursor and Application: frame timing, a fixed screen, cursor state, quitting.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static float s_DeltaTime;
        internal static int s_FrameCount;
        public static float deltaTime => s_DeltaTime;
        public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
        public static int frameCount => s_FrameCount;
        /// <summary>
        /// The cap is a constant 1/3 second; Unity exposes it as the settable
        /// Time.maximumDeltaTime, which has the same default.
        /// </summary>
        const float MaximumDeltaTime = 1f / 3f;

        internal static void Advance(float unscaled)
        {
            s_DeltaTime = Math.Max(0f, Math.Min(unscaled, MaximumDeltaTime));
            s_FrameCount++;
        }

        internal static void ResetStatics()
        {
            s_DeltaTime = 0; s_FrameCount = 0;
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, whereas Unity reports the real resolution of the
        /// window or display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static partial class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
        internal static void ResetStatics() { lockState = CursorLockMode.None; visible = true; }
    }

    public static partial class Application
    {
        public static event Action quitting;
        public static bool isEditor => false;

        internal static int s_ExitCode;
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            s_ExitCode = exitCode;
            PlayerLoop.RequestQuit();
        }

        internal static void RaiseQuitting()
        {
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ResetStatics() { quitting = null; s_ExitCode = 0; }
    }
}
