/*
 * Replaces Netcode's default startup so that only a local world is created; returning true reports
 * that world setup is done.
 */
using Unity.NetCode;
using UnityEngine.Scripting;

namespace Game.Modules.Core.NetCode
{
    [Preserve]
    public class GameNetCodeBootstrap : ClientServerBootstrap
    {
        public override bool Initialize(string defaultWorldName)
        {
            CreateLocalWorld(defaultWorldName);
            return true;
        }
    }
}
