/*
 * Hosts a session through the main menu, as a user would, and checks gameplay across the server
 * and client worlds in one process. It covers flight and turning decided on the server and
 * mirrored by the client and camera, and painting a box in the player's colour as a second joined
 * client sees it. It also covers the server cutting connections that send approval or enter-game
 * requests out of order. The helpers read components straight from a named world's EntityManager,
 * and each test disposes the GameRun that Host returns.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Game.Modules.Application;
using Game.Modules.Input;
using Game.Modules.Input.Systems;
using Game.Modules.Painting;
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Game.Modules.Player.Movement.FreeFly.Components;
using Game.Modules.Session;
using Game.Modules.Session.Components;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.NetCode;
using Unity.Networking.Transport;
using Unity.Transforms;
using Xunit;
using static Unity.NetCode.ConnectionState;

namespace Game.Tests
{
    public class GameplayTests
    {
        static GameRun Host(out ushort port)
        {
            // The port is copied to a local because an out parameter cannot be used inside the
            // lambdas below.
            var p = port = GameRun.FreePort();
            var game = new GameRun();
            // If any wait here times out, the run is disposed before the failure propagates, so
            // the player loop is shut down and the console restored.
            try
            {
                // The main menu fades in; typing and clicking take once it is shown.
                game.Until(() => game.Do($"type PortField {p}").StartsWith("PortField ="), "the port typed");
                game.Until(() => game.Do("click StartButton").StartsWith("clicked"), "the Start click");
                game.Until(() => game.Screen.Contains("GameplayView"), "the session screen");
                return game;
            }
            catch { game.Dispose(); throw; }
        }

        /// <summary>
        /// Takes the first world with the name, so with two client worlds it gives the earlier one
        /// in World.All. The painting test reaches the joined one with Last instead.
        /// </summary>
        static World Named(string name) => World.All.First(w => w.Name == name);
        static Entity[] All(World w, params ComponentType[] types) => w.EntityManager.CreateEntityQuery(types).ToEntityArray(Allocator.Temp).ToArray();
        static T Get<T>(World w, Entity e) where T : unmanaged, IComponentData => w.EntityManager.GetComponentData<T>(e);
        static Entity LocalPlayer(World w) => All(w, typeof(PlayerIdentity), typeof(GhostOwnerIsLocal)).Single();
        /// <summary>
        /// The paintable whose position has x exactly 0. Single throws unless there is exactly one
        /// such box.
        /// </summary>
        static Entity MiddleBox(World w) => All(w, typeof(Paintable), typeof(LocalTransform)).Single(e => Get<LocalTransform>(w, e).Position.x == 0);
        static void Wait(GameRun game, double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // Waiting through Until keeps frames stepping for the whole span. A span of 15 seconds
            // or more would hit its time-out.
            game.Until(() => DateTime.UtcNow > end, "the time to pass");
        }

        [Fact]
        public void AHeldMoveKeyFliesThePlayerOnTheServerTheMouseTurnsItAndClientAndCameraFollow()
        {
            using var game = Host(out _);
            World server = Named("ServerWorld"), client = Named("ClientWorld");
            var player = All(server, typeof(PlayerIdentity)).Single();
            var local = LocalPlayer(client);
            float3 Position(World w, Entity e) => Get<LocalTransform>(w, e).Position;

            game.Do("key w down");
            var maxSpeed = Get<FreeFlyProperties>(server, player).MaxSpeed;
            // Friction holds the top speed a little under MaxSpeed, not at a fraction of it.
            game.Until(() => Position(server, player).z > 2 && Get<FreeFlyState>(server, player).Velocity.z > maxSpeed * 0.9f, "the server's player flying forward near its top speed");
            var velocity = Get<FreeFlyState>(server, player).Velocity;
            Assert.True(velocity.x == 0 && velocity.y == 0 && velocity.z <= maxSpeed, $"{velocity}");
            game.Do("key w up");
            // A horizontal mouse move. The wait below takes a positive x in the rotated forward
            // vector as a turn to the right.
            game.Do("mouse 200 0");
            game.Until(() => math.rotate(Get<LocalTransform>(server, player).Rotation, math.forward()).x > 0.01f, "the server's player turning right");

            // After the key is released, friction must bring the speed below 0.01. The client's
            // copy must then match within 0.001 in position, and in rotation by an absolute
            // quaternion dot above 0.999999, since q and -q are the same rotation.
            game.Until(() => math.length(Get<FreeFlyState>(server, player).Velocity) < 0.01f
                             && math.distance(Position(server, player), Position(client, local)) < 0.001f
                             && MathF.Abs(math.dot(Get<LocalTransform>(server, player).Rotation.value, Get<LocalTransform>(client, local).Rotation.value)) > 0.999999f,
                "the client's player at the server's position and rotation");
            // Captures the camera's three position components and its first two rotation
            // components. Skip(1) drops the whole-match group, and a failed match leaves the array
            // empty, so the Length check below fails.
            var camera = Regex.Match(game.Do("camera"), @"position=\(([^,]+), ([^,]+), ([^)]+)\) rotation=\(([^,]+), ([^,]+),").Groups
                .Values.Skip(1).Select(g => float.Parse(g.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            var seen = Get<LocalToWorld>(client, local);
            var expected = new[] { seen.Position.x, seen.Position.y, seen.Position.z, seen.Rotation.value.x, seen.Rotation.value.y };
            Assert.True(camera.Length == 5 && camera.Zip(expected).All(p => MathF.Abs(p.First - p.Second) < 0.002f), $"camera {string.Join(", ", camera)} vs {string.Join(", ", expected)}");
            Assert.True(seen.Position.z > 2);
        }

        [Fact]
        public void PaintingTheBoxAheadTakesThePlayersNextColourIsSeenByAnotherClientAndIsPredictedOnlyWhilePainting()
        {
            using var game = Host(out var port);
            World server = Named("ServerWorld"), client = Named("ClientWorld");
            var services = GameApp.current.services;
            // A second SessionService, built from the app's own services, joins the same port and
            // gives a second client world in this process.
            var joining = new SessionService(services.GetRequiredService<SessionServiceConfiguration>(), services.GetRequiredService<IInputProvider>());
            var join = joining.JoinAsync($"127.0.0.1:{port}", CancellationToken.None);
            game.Complete(join, "the second client joining");
            var other = World.All.Last(w => w.Name == "ClientWorld");
            // The other copy's user touches nothing (in this process both copies share one keyboard).
            other.GetExistingSystemManaged<InputGatherSystem>().Enabled = false;

            // Of the two server players, picks the one owned by the host client's single
            // NetworkId.
            var player = All(server, typeof(PlayerIdentity)).Single(e => Get<GhostOwner>(server, e).NetworkId == Get<NetworkId>(client, All(client, typeof(NetworkId)).Single()).Value);
            var local = LocalPlayer(client);
            var first = Get<PlayerPaintingColor>(server, player).Value;
            game.Do("press c");
            game.Until(() => !Get<PlayerPaintingColor>(server, player).Value.Equals(first), "the next colour");
            var colour = Get<PlayerPaintingColor>(server, player).Value;
            // Half a second later the colour must not have moved on, which shows one press
            // advances it once. The host's client must show the same value.
            Wait(game, 0.5);
            Assert.Equal(colour, Get<PlayerPaintingColor>(server, player).Value);
            Assert.Equal(colour, Get<PlayerPaintingColor>(client, local).Value);

            // Each world's box is looked up on its own, since entity handles differ between
            // worlds.
            Entity box = MiddleBox(server), hostBox = MiddleBox(client), otherBox = MiddleBox(other);
            var predicted = false;
            game.Do("key leftButton down");
            game.Until(() =>
            {
                // Prediction is expected only while painting, so it is sampled on every frame of
                // the wait and kept once it has been seen.
                predicted |= client.EntityManager.HasComponent<PredictedGhost>(hostBox) && client.EntityManager.IsComponentEnabled<Simulate>(hostBox);
                var s = Get<PaintingState>(server, box);
                return s.Progress >= 1 && s.Color.Equals(colour) && s.BaseColor.Equals(colour);
            }, "the server's box painted in the player's colour");
            game.Do("key leftButton up");
            Assert.True(predicted, "the painted box was never predicted on the painting client");
            var state = Get<PaintingState>(server, box);
            Assert.True(math.distance(state.Origin, new float3(0, 0, 5)) < 0.01f, $"{state.Origin}");

            // Afterwards both clients must show the box fully painted, with material colours in
            // linear space. The box must also no longer be predicted or simulated, that is, it is
            // interpolated.
            foreach (var (world, e) in new[] { (client, hostBox), (other, otherBox) })
                game.Until(() =>
                {
                    var s = Get<PaintingState>(world, e);
                    return s.Progress >= 1 && s.Color.Equals(colour) && s.BaseColor.Equals(colour)
                           && Get<MaterialPropertyBaseColor>(world, e).Value.Equals(colour.ToLinear())
                           && Get<MaterialPropertyPaintColor>(world, e).Value.Equals(colour.ToLinear())
                           && !world.EntityManager.HasComponent<PredictedGhost>(e) && !world.EntityManager.IsComponentEnabled<Simulate>(e);
                }, $"{world.Name} showing the painted box interpolated");
        }

        static void Send<T>(World w, T rpc) where T : unmanaged, IRpcCommand
        {
            // The RPC travels as an entity holding its data and a SendRpcCommandRequest whose
            // target connection is left at its default.
            var e = w.EntityManager.CreateEntity(typeof(T), typeof(SendRpcCommandRequest));
            w.EntityManager.SetComponentData(e, rpc);
        }

        /// <summary>
        /// GetSingleton throws unless the world holds exactly one ConnectionState, which Rejected
        /// adds to its connection entity.
        /// </summary>
        static ConnectionState Connection(World w) => w.EntityManager.CreateEntityQuery(typeof(ConnectionState)).GetSingleton<ConnectionState>();

        static State StateOf(World w) => Connection(w).CurrentState;

        static void Rejected(GameRun game, ushort port, string warning, NetworkStreamDisconnectReason reason, Action<World> act)
        {
            // A bare client world that bypasses SessionService, so the test can send RPCs at any
            // point of the handshake.
            var client = ClientServerBootstrap.CreateClientWorld("RulesClient");
            try
            {
                NetworkEndpoint.TryParse("127.0.0.1", port, out var endpoint);
                var e = client.EntityManager.CreateEntity(typeof(NetworkStreamRequestConnect), typeof(ConnectionState));
                client.EntityManager.SetComponentData(e, new NetworkStreamRequestConnect { Endpoint = endpoint });
                game.Until(() => StateOf(client) == State.Approval, "the approval state");
                act(client);
                game.Until(() => StateOf(client) == State.Disconnected, $"the rejection ({warning})");
                Assert.Contains(warning, game.Log);
                Assert.Equal(reason, Connection(client).DisconnectReason);
                // Waits until the server is back to one connection, the host's own, so the next
                // case does not see this one's.
                game.Until(() => All(Named("ServerWorld"), typeof(NetworkStreamConnection)).Length == 1, "the server closing the connection");
            }
            finally { client.Dispose(); }
        }

        [Fact]
        public void TheServerRejectsASecondApprovalAnEnterGameBeforeApprovalAndASecondEnterGame()
        {
            using var game = Host(out var port);
            var server = Named("ServerWorld");
            var enter = new EnterGameRequest { PlayerName = "Guest" };
            void Approve(World c)
            {
                Send(c, new ConnectionApprovalRequest());
                game.Until(() => StateOf(c) == State.Connected, "the approval");
            }

            // Three cases run in turn: a second approval request; an enter-game request before
            // approval, which is reported as an invalid RPC; and a second enter-game request after
            // the guest's player exists.
            Rejected(game, port, "as it was already approved", NetworkStreamDisconnectReason.ApprovalFailure, c => { Approve(c); Send(c, new ConnectionApprovalRequest()); });
            Rejected(game, port, "before the connection was approved", NetworkStreamDisconnectReason.InvalidRpc, c => Send(c, enter));
            Rejected(game, port, "as it was already in game", NetworkStreamDisconnectReason.ApprovalFailure, c =>
            {
                Approve(c);
                Send(c, enter);
                game.Until(() => All(server, typeof(PlayerIdentity)).Length == 2, "the guest's player");
                Send(c, enter);
            });
            Assert.Single(All(server, typeof(PlayerIdentity)));
        }
    }
}
