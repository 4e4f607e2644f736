// Stand-in for the engine's screen, keyboard and mouse: a console read from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Unity.Entities;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        static ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();
        static Thread s_StdinThread;
        static int s_WaitFrames;

        static void StartConsole()
        {
            if (s_StdinThread != null) return;
            s_StdinThread = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null) s_Commands.Enqueue(line);
                }
                catch (Exception) { }
            }) { IsBackground = true, Name = "Console input" };
            s_StdinThread.Start();
        }

        static void ConsoleStep()
        {
            if (s_WaitFrames > 0) { s_WaitFrames--; return; }
            while (s_Commands.TryDequeue(out var line))
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                Execute(line, Console.Out);
                Console.Out.Flush();
                return;
            }
        }

        static void ResetConsole()
        {
            s_Commands = new ConcurrentQueue<string>();
            s_WaitFrames = 0;
        }

        /// <summary>
        /// Runs one console command and returns what it wrote. Unity's own PlayerLoop, in
        /// UnityEngine.LowLevel, has no such method; it only gets or sets the loop's systems.
        /// </summary>
        public static string Execute(string command)
        {
            var w = new StringWriter(CultureInfo.InvariantCulture);
            Execute(command, w);
            return w.ToString();
        }

        static void Execute(string line, TextWriter o)
        {
            var parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string cmd = parts[0].ToLowerInvariant(), a1 = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : null;
            try
            {
                switch (cmd)
                {
                    case "ui":
                        UIRuntime.Print(o);
                        o.WriteLine($"cursor: lockState={Cursor.lockState} visible={Cursor.visible}");
                        break;
                    case "click":
                        if (a1 == null) { o.WriteLine("usage: click NAME"); break; }
                        o.WriteLine(UIRuntime.Click(line.Substring(line.IndexOf(' ') + 1).Trim()));
                        break;
                    case "type":
                        if (a1 == null) { o.WriteLine("usage: type NAME TEXT"); break; }
                        o.WriteLine(UIRuntime.Type(a1, rest ?? ""));
                        break;
                    case "key":
                        if (a1 == null || (rest != "down" && rest != "up")) { o.WriteLine("usage: key KEY down|up"); break; }
                        bool ok = rest == "down" ? InputSystem.InputSystem.KeyDown(a1) : InputSystem.InputSystem.KeyUp(a1);
                        o.WriteLine(ok ? $"key {a1} {rest}" : UnknownControl(a1));
                        break;
                    case "press":
                        if (a1 == null) { o.WriteLine("usage: press KEY"); break; }
                        o.WriteLine(InputSystem.InputSystem.Press(a1) ? $"pressed {a1}" : UnknownControl(a1));
                        break;
                    case "mouse":
                        var xy = (a1 + " " + rest).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
                            || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var dy)) { o.WriteLine("usage: mouse DX DY"); break; }
                        InputSystem.InputSystem.MouseDelta(dx, dy);
                        o.WriteLine(FormattableString.Invariant($"mouse delta ({dx}, {dy})"));
                        break;
                    case "wait":
                        if (!int.TryParse(a1, out var n) || n < 0) { o.WriteLine("usage: wait N"); break; }
                        s_WaitFrames = n;
                        break;
                    case "entities":
                        var name = line.Substring(line.IndexOf(' ') + 1).Trim();
                        var worlds = new System.Collections.Generic.List<World>();
                        foreach (var x in World.All) worlds.Add(x);
                        var world = a1 == null ? null : worlds.FirstOrDefault(x => x.IsCreated && x.Name == name) ?? worlds.FirstOrDefault(x => x.IsCreated && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                        if (world == null) { o.WriteLine($"no world '{name}'; worlds: {string.Join(", ", worlds.Where(x => x.IsCreated).Select(x => x.Name))}"); break; }
                        EntitiesDebug.Print(world, o);
                        break;
                    case "camera":
                        var cam = Camera.main;
                        if (cam == null) { o.WriteLine("no main camera"); break; }
                        var t = cam.transform;
                        o.WriteLine(FormattableString.Invariant($"camera '{cam.name}' position={F(t.position)} rotation=({t.rotation.x:0.###}, {t.rotation.y:0.###}, {t.rotation.z:0.###}, {t.rotation.w:0.###}) euler={F(t.eulerAngles)}"));
                        break;
                    case "quit":
                        o.WriteLine("quitting");
                        o.Flush();
                        Application.Quit();
                        break;
                    case "help":
                        o.WriteLine("commands: ui | click NAME | type NAME TEXT | key KEY down|up | press KEY | mouse DX DY | wait N | entities WORLD | camera | quit");
                        break;
                    default:
                        o.WriteLine($"unknown command '{parts[0]}' (try help)");
                        break;
                }
            }
            catch (Exception e)
            {
                o.WriteLine($"command '{line}' failed: {e.GetType().Name}: {e.Message}");
            }
        }

        static string F(Vector3 v) => FormattableString.Invariant($"({v.x:0.###}, {v.y:0.###}, {v.z:0.###})");

        static string UnknownControl(string name) =>
            $"unknown key or button '{name}'; e.g. {string.Join(", ", new[] { "w", "a", "s", "d", "space", "escape", "leftShift", "leftCtrl", "c", "leftButton", "rightButton" })}";
    }
}
