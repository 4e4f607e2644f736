// Stand-in for Unity.NetCode's runtime systems: receive, ghost update, input buffering and send, placed in the netcode groups.
using Unity.Entities;

namespace Unity.NetCode
{
    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(NetworkReceiveSystemGroup), OrderFirst = true)]
    internal partial class NetworkStreamReceiveSystem : SystemBase
    {
        protected override void OnUpdate() => NetCodeWorld.Of(World)?.Receive();
        protected override void OnDestroy() => NetCodeWorld.Of(World)?.Dispose();
    }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(GhostSimulationSystemGroup), OrderFirst = true)]
    internal partial class GhostUpdateSystem : SystemBase
    {
        protected override void OnUpdate() => NetCodeWorld.Of(World)?.UpdateGhosts(ref CheckedStateRef);
    }

    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(GhostInputSystemGroup), OrderLast = true)]
    internal partial class CopyInputToBufferSystem : SystemBase
    {
        protected override void OnUpdate() => NetCodeWorld.Of(World)?.CopyInputs();
    }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(PredictedSimulationSystemGroup), OrderFirst = true)]
    [UpdateBefore(typeof(PredictedFixedStepSimulationSystemGroup))]
    internal partial class ApplyInputFromBufferSystem : SystemBase
    {
        protected override void OnUpdate() => NetCodeWorld.Of(World)?.ApplyInputs();
    }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    [UpdateAfter(typeof(EndSimulationEntityCommandBufferSystem))]
    internal partial class NetworkStreamSendSystem : SystemBase
    {
        protected override void OnUpdate()
        {
            var net = NetCodeWorld.Of(World);
            if (net == null) return;
            net.Send();
        }
    }
}
