// Stand-in for the engine's player loop: start-up order, frames, awaitable resumption and the main-thread SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Unity.Entities;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace UnityEngine
{
    internal sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        internal readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (PlayerLoop.IsMainThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) throw new TargetInvocationException(error);
        }
        public override SynchronizationContext CreateCopy() => this;

        internal void Drain()
        {
            int n = m_Queue.Count;
            while (n-- > 0 && m_Queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static partial class PlayerLoop
    {
        public static bool ExitProcessOnQuit { get; set; } = true;
        public static bool QuitRequested => s_QuitDone || s_QuitPending;
        /// <summary>
        /// Frames are paced to a fixed 60 per second here, while Unity paces by
        /// Application.targetFrameRate, which is settable and defaults to -1.
        /// </summary>
        const int TargetFrameRate = 60;

        internal static bool s_Started, s_SceneAwake, s_QuitPending, s_QuitDone, s_InFrame;
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static List<Awaitable> s_NextFrame = new List<Awaitable>(), s_EndOfFrame = new List<Awaitable>();
        static readonly object s_ListLock = new object();
        static MainThreadSynchronizationContext s_Context = new MainThreadSynchronizationContext();
        static SynchronizationContext s_PreviousContext;
        static Thread s_MainThread;
        static double s_LastFrameStart = -1;

        internal static bool IsMainThread => s_MainThread == null || Thread.CurrentThread == s_MainThread;
        public static event Action AfterFrame;

        internal static void Post(Action action) => s_Context.Post(_ => action(), null);

        internal static Awaitable Schedule(List<Awaitable> list, CancellationToken token)
        {
            var a = new Awaitable();
            lock (s_ListLock) list.Add(a);
            a.WatchCancellation(token);
            return a;
        }

        static void Resume(ref List<Awaitable> list)
        {
            List<Awaitable> batch;
            lock (s_ListLock) { batch = list; list = new List<Awaitable>(); }
            foreach (var a in batch)
            {
                if (a.IsCompleted) continue;
                try { a.Complete(null); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void InstallContext()
        {
            s_MainThread = Thread.CurrentThread;
            if (SynchronizationContext.Current != s_Context)
            {
                s_PreviousContext = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
        }

        public static void Start(Action buildScene, params Assembly[] assemblies)
        {
            if (s_Started) throw new InvalidOperationException("The player loop is already started; call Shutdown first.");
            InstallContext();
            s_Started = true;
            s_QuitPending = s_QuitDone = false;
            s_LastFrameStart = -1;
            var all = new List<Assembly>();
            foreach (var asm in (assemblies ?? Array.Empty<Assembly>()).Append(typeof(PlayerLoop).Assembly))
                if (asm != null && !all.Contains(asm)) all.Add(asm);
            var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (var asm in all)
                foreach (var type in SafeTypes(asm))
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!m.ContainsGenericParameters && m.GetParameters().Length == 0)
                            foreach (RuntimeInitializeOnLoadMethodAttribute attr in m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                                methods.Add((attr.loadType, m));
            void RunInit(RuntimeInitializeLoadType t)
            {
                foreach (var (lt, m) in methods)
                    if (lt == t)
                    {
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    }
            }
            RunInit(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInit(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            RunInit(RuntimeInitializeLoadType.BeforeSplashScreen);
            Bootstrap(assemblies ?? Array.Empty<Assembly>());
            RunInit(RuntimeInitializeLoadType.BeforeSceneLoad);
            s_SceneAwake = true;
            foreach (var go in GameObject.s_All.ToArray()) if (go.transform.m_Parent == null) go.RefreshLifecycleTree();
            try { buildScene?.Invoke(); }
            finally { RunInit(RuntimeInitializeLoadType.AfterSceneLoad); }
            s_Context.Drain();
        }

        static IEnumerable<Type> SafeTypes(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static void Bootstrap(Assembly[] assemblies)
        {
            Type boot = null;
            foreach (var asm in assemblies)
            {
                if (asm == null) continue;
                boot = SafeTypes(asm).FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(ICustomBootstrap).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
                if (boot != null) break;
            }
            bool done = false;
            if (boot != null)
            {
                try { done = ((ICustomBootstrap)Activator.CreateInstance(boot)).Initialize("Default World"); }
                catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); done = true; }
            }
            if (!done)
            {
                var init = typeof(PlayerLoop).Assembly.GetType("Unity.Entities.DefaultWorldInitialization")
                    ?.GetMethods(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(m => m.Name == "Initialize" && m.GetParameters().Length >= 1 && m.GetParameters()[0].ParameterType == typeof(string));
                if (init != null)
                {
                    var args = init.GetParameters().Select((p, i) => i == 0 ? "Default World" : p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
                    try { init.Invoke(null, args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
        }

        public static void Step() => StepCore(-1f);

        static void StepCore(float fixedDelta)
        {
            if (!s_Started) throw new InvalidOperationException("The player loop is not started.");
            if (s_InFrame) throw new InvalidOperationException("Step cannot be called from within a frame.");
            InstallContext();
            s_InFrame = true;
            try
            {
                double now = Time.realtimeSinceStartupAsDouble;
                float dt = fixedDelta >= 0f ? fixedDelta : s_LastFrameStart < 0 ? 1f / TargetFrameRate : (float)(now - s_LastFrameStart);
                s_LastFrameStart = now;
                Time.Advance(dt);

                Safe(UnityEngine.InputSystem.InputSystem.UpdateFrame);
                s_Context.Drain();
                Resume(ref s_NextFrame);
                s_Context.Drain();

                var pending = s_Behaviours.ToArray();
                foreach (var b in pending)
                    if (b is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Started) { mb.m_Started = true; mb.SendMessageNow("Start"); }
                foreach (var b in pending)
                    if (b is MonoBehaviour mb && mb.m_EnableCalled && mb.m_Started) mb.SendMessageNow("Update");
                foreach (var b in pending)
                    if (b is MonoBehaviour mb && mb.m_EnableCalled && mb.m_Started) mb.SendMessageNow("LateUpdate");
                s_Context.Drain();

                // Every created World is updated once as a whole, after all LateUpdate calls,
                // whereas Unity runs the Entities system groups at separate points of its player
                // loop.
                var worlds = new List<World>();
                foreach (var w in World.All) worlds.Add(w);
                foreach (var w in worlds)
                {
                    if (!w.IsCreated) continue;
                    try { w.Update(); } catch (Exception e) { Debug.LogException(e); }
                }
                s_Context.Drain();

                Safe(() => UIRuntime.Update(Time.deltaTime));
                s_Context.Drain();

                Resume(ref s_EndOfFrame);
                s_Context.Drain();
                Safe(AfterFrame);
            }
            finally { s_InFrame = false; }
            if (s_QuitPending) ProcessQuit();
        }

        static void Safe(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void RequestQuit() => s_QuitPending = true;

        static void RaiseQuit()
        {
            s_QuitPending = false;
            s_QuitDone = true;
            foreach (var b in s_Behaviours.ToArray()) if (b is MonoBehaviour mb) mb.SendMessageNow("OnApplicationQuit");
            Application.RaiseQuitting();
        }

        static void ProcessQuit()
        {
            if (!s_QuitPending || s_QuitDone) return;
            RaiseQuit();
            if (ExitProcessOnQuit)
            {
                int code = Application.s_ExitCode;
                try { Shutdown(); } catch (Exception e) { Debug.LogException(e); }
                Console.Out.Flush();
                Environment.Exit(code);
            }
        }

        public static void Run()
        {
            if (!s_Started) throw new InvalidOperationException("The player loop is not started.");
            StartConsole();
            ProcessQuit();
            while (!QuitRequested && s_Started)
            {
                double frameStart = Time.realtimeSinceStartupAsDouble;
                StepCore(-1f);
                if (QuitRequested || !s_Started) break;
                ConsoleStep();
                ProcessQuit();
                if (QuitRequested || !s_Started) break;
                double wait = 1.0 / Math.Max(1, TargetFrameRate) - (Time.realtimeSinceStartupAsDouble - frameStart);
                if (wait > 0.0005) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        public static void Shutdown()
        {
            if (!IsMainThread) throw new InvalidOperationException("Shutdown must be called on the main thread.");
            if (s_QuitPending && !s_QuitDone) RaiseQuit();
            try { GameObject.DestroyAll(); } catch (Exception e) { Debug.LogException(e); }
            try { World.DisposeAllWorlds(); } catch (Exception e) { Debug.LogException(e); }
            s_Context.Drain();
            foreach (var t in SafeTypes(typeof(PlayerLoop).Assembly))
            {
                if (t.IsGenericTypeDefinition) continue;
                var m = t.GetMethod("ResetStatics", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null && t != typeof(PlayerLoop))
                {
                    try { m.Invoke(null, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
            ResetStatics();
        }

        static void ResetStatics()
        {
            s_Behaviours.Clear();
            lock (s_ListLock) { s_NextFrame = new List<Awaitable>(); s_EndOfFrame = new List<Awaitable>(); }
            s_Started = s_SceneAwake = s_QuitPending = s_InFrame = false;
            s_LastFrameStart = -1;
            AfterFrame = null;
            if (SynchronizationContext.Current == s_Context) SynchronizationContext.SetSynchronizationContext(s_PreviousContext);
            s_Context = new MainThreadSynchronizationContext();
            s_MainThread = null;
            ResetConsole();
        }
    }
}
