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
    }
}
