// The host's part: starts the stand-in engine's player loop with the scenes that Scenes builds.
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            PlayerLoop.Start(Scenes.BuildMainScene, typeof(Game.Modules.Application.GameAppBuilder).Assembly);
            PlayerLoop.Run();
        }
    }
}
