using Unity.Entities;
using Unity.NetCode;
using UnityEngine.Scripting;

namespace Game.Modules.Core.NetCode.Systems
{
    [UpdateInGroup(typeof(InitializationSystemGroup))]
    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
    public partial class FixClientClampPartialTicksThresholdSystem : SystemBase
    {
        [Preserve]
        protected override void OnCreate()
        {
            // Needs the tick rate settings and an in-game connection before it can run on the
            // client.
            RequireForUpdate<ClientServerTickRate>();
            RequireForUpdate<NetworkStreamInGame>();
        }

        protected override void OnUpdate()
        {
            // 5: a frame ending within 5% of a full tick is treated as that full tick, so the
            // client does not predict a sliver of a partial tick and jitter around the tick edge.
            SystemAPI.GetSingletonRW<ClientServerTickRate>().ValueRW.ClampPartialTicksThreshold = 5;
            Enabled = false;
        }
    }
}
