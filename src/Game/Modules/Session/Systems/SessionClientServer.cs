/*
 * Client-side system that turns netcode session state into C# events: each update it raises
 * SessionClosing while a SessionClosingRpc singleton exists, then raises Disconnected once per
 * disconnect event in the driver's events for the current tick.
 */
using System;
using Game.Modules.Session.Components;
using Unity.Entities;
using Unity.NetCode;
using UnityEngine.Scripting;

namespace Game.Modules.Session.Systems
{
    [DisableAutoCreation]
    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(NetworkReceiveSystemGroup))]
    public partial class SessionClientServer : SystemBase
    {
        public event Action SessionClosing;
        public event Action<NetworkStreamDisconnectReason> Disconnected;

        [Preserve]
        protected override void OnCreate()
        {
            // Without both singletons OnUpdate is skipped, so GetSingleton below cannot fail for a
            // missing driver.
            RequireForUpdate<NetworkStreamDriver>();
            RequireForUpdate<SessionConfiguration>();
        }

        [Preserve]
        protected override void OnUpdate()
        {
            MonitorSessionClosing();
            MonitorConnectionState();
        }

        private void MonitorSessionClosing()
        {
            // Fires on every update while the singleton stays, so subscribers may see repeated
            // calls.
            if (SystemAPI.HasSingleton<SessionClosingRpc>())
            {
                SessionClosing?.Invoke();
            }
        }

        private void MonitorConnectionState()
        {
            var networkDriverSingleton = SystemAPI.GetSingleton<NetworkStreamDriver>();

            foreach (NetCodeConnectionEvent connectionEvent in networkDriverSingleton.ConnectionEventsForTick)
            {
                if (connectionEvent.State == ConnectionState.State.Disconnected)
                {
                    Disconnected?.Invoke(connectionEvent.DisconnectReason);
                }
            }
        }
    }
}
