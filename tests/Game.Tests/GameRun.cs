using System;
using System.IO;
using System.Threading;
using Example;
using Game.Modules.Application;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the example does, on the stand-in's player loop stepped frame by frame,
    /// and shuts it down after the test. The log is kept for the test to read.
    /// </summary>
    public class GameRun : IDisposable
    {
        readonly TextWriter _console = Console.Out;
        readonly StringWriter _log = new StringWriter();

        public GameRun(Action buildScene = null)
        {
            Console.SetOut(_log);
            PlayerLoop.ExitProcessOnQuit = false;
            PlayerLoop.Start(buildScene ?? Scenes.BuildMainScene, typeof(GameAppBuilder).Assembly);
        }

        public string Log => _log.ToString();

        public string Screen => PlayerLoop.Execute("ui");

        /// <summary>Runs a console command, as a user types it, and returns what it printed.</summary>
        public string Do(string command) => PlayerLoop.Execute(command);

        public void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                PlayerLoop.Step();
        }

        /// <summary>Steps frames in real time until the condition holds; fails after the time-out.</summary>
        public void Until(Func<bool> condition, string what, double seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, $"Timed out waiting for {what}.\n{Screen}\n{Log}");
                PlayerLoop.Step();
                Thread.Sleep(2);
            }
        }

        // A loopback port nobody listens on right now.
        public static ushort FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Steps frames until the operation ends, and rethrows its failure.
        public void Complete(Awaitable operation, string what, double seconds = 15)
        {
            var done = false;
            operation.GetAwaiter().OnCompleted(() => done = true);
            Until(() => done, what, seconds);
            operation.GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            PlayerLoop.Shutdown();
            Console.SetOut(_console);
        }
    }
}
