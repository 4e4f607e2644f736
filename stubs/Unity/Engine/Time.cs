// Stand-in for UnityEngine.Time, Screen, Cursor and Application: frame timing, a fixed screen, cursor state, quitting.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static double s_Time, s_UnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        public static float deltaTime => s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float smoothDeltaTime => s_DeltaTime;
        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_Clock.Elapsed.TotalSeconds;
        public static int frameCount => s_FrameCount;
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float unscaled)
        {
            unscaled = Math.Max(0f, Math.Min(unscaled, maximumDeltaTime));
            s_UnscaledDeltaTime = unscaled;
            s_DeltaTime = unscaled * timeScale;
            s_UnscaledTime += unscaled;
            s_Time += s_DeltaTime;
            s_FrameCount++;
        }

        internal static void ResetStatics()
        {
            s_Time = s_UnscaledTime = 0; s_DeltaTime = s_UnscaledDeltaTime = 0; s_FrameCount = 0;
            timeScale = 1f; maximumDeltaTime = 1f / 3f; fixedDeltaTime = 0.02f;
        }
    }

    public static partial class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static partial class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
        internal static void ResetStatics() { lockState = CursorLockMode.None; visible = true; }
    }

    public enum RuntimePlatform { LinuxPlayer = 13, WindowsPlayer = 2, OSXPlayer = 1 }

    public static partial class Application
    {
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isBatchMode => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = 60;
        public static string productName => "Game";
        public static string version => "1.0";
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath => AppContext.BaseDirectory;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        internal static int s_ExitCode;
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            s_ExitCode = exitCode;
            PlayerLoop.RequestQuit();
        }

        internal static void RaiseQuitting()
        {
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ResetStatics() { quitting = null; wantsToQuit = null; s_ExitCode = 0; targetFrameRate = 60; }
    }
}
