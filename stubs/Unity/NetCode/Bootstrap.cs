// Stand-in for Unity.NetCode bootstrap: ClientServerBootstrap creating local, server and client worlds, and the netcode system groups.
using System;
using Unity.Entities;

namespace Unity.NetCode
{
    public abstract partial class ClientServerBootstrap : ICustomBootstrap
    {
        public static World ServerWorld { get; private set; }
        public static World ClientWorld { get; private set; }

        /// <summary>
        /// Only a local world is created here, whereas Unity's default Initialize creates client
        /// and server worlds depending on the play type. Any server or client world must therefore
        /// come from an explicit call to CreateServerWorld or CreateClientWorld.
        /// </summary>
        public virtual bool Initialize(string defaultWorldName)
        {
            CreateLocalWorld(defaultWorldName);
            return true;
        }

        public static World CreateLocalWorld(string defaultWorldName)
        {
            var world = CreateWorld(defaultWorldName, WorldFlags.Game, WorldSystemFilterFlags.Default);
            World.DefaultGameObjectInjectionWorld = world;
            return world;
        }

        public static World CreateServerWorld(string name)
            => ServerWorld = CreateWorld(name, WorldFlags.GameServer, WorldSystemFilterFlags.ServerSimulation);

        public static World CreateClientWorld(string name)
            => ClientWorld = CreateWorld(name, WorldFlags.GameClient, WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.Presentation);

        static World CreateWorld(string name, WorldFlags flags, WorldSystemFilterFlags filter)
        {
            var world = new World(name, flags);
            var systems = DefaultWorldInitialization.GetAllSystems(filter);
            DefaultWorldInitialization.AddSystemsToRootLevelSystemGroups(world, systems);
            if (world.IsServer() && world.GetExistingSystemManaged<PresentationSystemGroup>() is { } presentation) presentation.Enabled = false;
            if (world.IsServer() || world.IsClient()) NetCodeWorld.Setup(world);
            return world;
        }
    }

    public static class ClientServerWorldExtensions
    {
        public static bool IsServer(this World world) => (world.Flags & WorldFlags.GameServer) == WorldFlags.GameServer;
        public static bool IsClient(this World world) => (world.Flags & WorldFlags.GameClient) == WorldFlags.GameClient || (world.Flags & WorldFlags.GameThinClient) == WorldFlags.GameThinClient;
    }


    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation,
        WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    public partial class NetworkReceiveSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation,
        WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(NetworkReceiveSystemGroup))]
    public partial class GhostSimulationSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation, WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(GhostSimulationSystemGroup))]
    public partial class GhostInputSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation, WorldSystemFilterFlags.ClientSimulation | WorldSystemFilterFlags.ThinClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(GhostInputSystemGroup))]
    public partial class CommandSendSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation, WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    [UpdateAfter(typeof(CommandSendSystemGroup))]
    public partial class CompareCommandSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation, WorldSystemFilterFlags.ServerSimulation)]
    [UpdateInGroup(typeof(NetworkReceiveSystemGroup))]
    public partial class CommandReceiveSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation,
        WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    public partial class PredictedSimulationSystemGroup : ComponentSystemGroup { }

    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation,
        WorldSystemFilterFlags.ServerSimulation | WorldSystemFilterFlags.ClientSimulation)]
    [UpdateInGroup(typeof(PredictedSimulationSystemGroup), OrderFirst = true)]
    public partial class PredictedFixedStepSimulationSystemGroup : ComponentSystemGroup { }
}
