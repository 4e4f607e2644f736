/*
 * Drives the session flow as a user would, through GameRun's console commands on the main menu and
 * session screens, and checks the resulting worlds, cursor and dialogs. It covers hosting, a
 * second service joining, failed joins and hosts, cancelling a host, the session menu, leaving,
 * and a vanished server. Clicks are retried until the UI accepts them, and each test ends by
 * disposing its GameRun.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game.Modules.Application;
using Game.Modules.Core.State;
using Game.Modules.Input;
using Game.Modules.Painting.Components;
using Game.Modules.Player.Components;
using Game.Modules.Session;
using Game.Modules.UI.Application;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;
using Xunit;

namespace Game.Tests
{
    public class SessionTests
    {
        static T Service<T>() where T : class => GameApp.current.services.GetRequiredService<T>();

        // A second process would build the same configuration; in this one the scenes exist once, so the app's is shared.
        static SessionService Joiner() => new SessionService(Service<SessionServiceConfiguration>(), Service<IInputProvider>());

        static GameRun AtMainMenu()
        {
            var game = new GameRun();
            // The newline right after the name means the main menu's line must end there in the
            // screen dump.
            game.Until(() => game.Screen.Contains("MainMenuView\n"), "the main menu");
            return game;
        }

        /// <summary>
        /// A click is refused while a view is still fading in, so it is retried until the reply
        /// starts with "clicked".
        /// </summary>
        static void Click(GameRun game, string name) =>
            game.Until(() => game.Do($"click {name}").StartsWith("clicked"), $"a click on {name}");

        static void Host(GameRun game, ushort port)
        {
            game.Do($"type PortField {port}");
            Click(game, "StartButton");
            // The session counts as reached only once the loading view is gone as well.
            game.Until(() => game.Screen.Contains("SessionView") && !game.Screen.Contains("LoadingView"), "the session screen");
        }

        static void Escape(GameRun game)
        {
            // Frames are stepped between down and up, and again after up, so the press and the
            // release fall in separate frames.
            game.Do("key escape down");
            game.Frames(2);
            game.Do("key escape up");
            game.Frames(2);
        }

        static World[] Worlds(System.Func<World, bool> which) => World.All.Where(w => w.IsCreated && which(w)).ToArray();

        static Entity[] All<T1, T2>(World world) =>
            world.EntityManager.CreateEntityQuery(typeof(T1), typeof(T2)).ToEntityArray(Allocator.Temp).ToArray();

        /// <summary>
        /// True when the client sees the given number of owned players and exactly one of them is
        /// its own.
        /// </summary>
        static bool HoldsPlayers(World client, int players) =>
            All<PlayerIdentity, GhostOwner>(client).Length == players && All<PlayerIdentity, GhostOwnerIsLocal>(client).Length == 1;

        [Fact]
        public void HostingReachesTheSessionWithTheLocalPlayerOwnedByItsConnection()
        {
            using var game = AtMainMenu();
            Host(game, GameRun.FreePort());

            Assert.Contains("cursor: lockState=Locked", game.Screen);
            var client = Worlds(w => w.IsClient()).Single();
            var em = client.EntityManager;
            var local = All<PlayerIdentity, GhostOwnerIsLocal>(client).Single();
            Assert.Equal("Player", em.GetComponentData<PlayerIdentity>(local).Name.ToString());
            Assert.Equal(3, All<Paintable, PaintingState>(client).Length);
            // The server's only player must be owned by the network id the host's client was
            // given.
            var id = em.CreateEntityQuery(typeof(NetworkId)).GetSingleton<NetworkId>().Value;
            var server = Worlds(w => w.IsServer()).Single();
            var player = All<PlayerIdentity, GhostOwner>(server).Single();
            Assert.Equal(id, server.EntityManager.GetComponentData<GhostOwner>(player).NetworkId);
        }

        [Fact]
        public void ASecondServiceJoinsAndBothClientsSeeTwoPlayersOneOfThemLocal()
        {
            using var game = AtMainMenu();
            var port = GameRun.FreePort();
            Host(game, port);

            var joiner = Joiner();
            game.Complete(joiner.JoinAsync($"127.0.0.1:{port}", default), "the join");

            var clients = Worlds(w => w.IsClient());
            Assert.Equal(2, clients.Length);
            // Ghosts arrive over several frames, so the count is waited for rather than read once.
            game.Until(() => clients.All(c => HoldsPlayers(c, 2)), "two players in each client world");
        }

        [Fact]
        public void FailedStartsAlertAndLeaveTheServiceIdle()
        {
            using var game = AtMainMenu();
            // A free port that nobody listens on, so the join fails and raises the alert.
            game.Do($"type AddressField 127.0.0.1:{GameRun.FreePort()}");
            Click(game, "ConnectButton");
            game.Until(() => game.Screen.Contains("AlertDialog"), "the failure alert");
            Assert.Contains("AlertDialog title=\"Session failure\" description=\"Failed to join session.", game.Screen);
            Click(game, "Ok");
            game.Until(() => !game.Screen.Contains("AlertDialog"), "the alert to close");

            // Holding a port open makes hosting on it fail. The failure must surface as an
            // exception from the operation and leave no world behind.
            var busy = new TcpListener(IPAddress.Any, 0);
            busy.Start();
            try
            {
                var service = Service<SessionService>();
                var hosting = service.HostAsync((ushort)((IPEndPoint)busy.LocalEndpoint).Port, default);
                var failure = Assert.Throws<System.InvalidOperationException>(() => game.Complete(hosting, "the failed host"));
                Assert.Contains("Failed to start listening", failure.Message);
                Assert.Empty(World.All);
            }
            finally { busy.Stop(); }

            // Hosting again afterwards shows the service went back to idle.
            Host(game, GameRun.FreePort());
        }

        [Fact]
        public void CancelWhileHostingReturnsToTheMainMenuWithoutWorlds()
        {
            using var game = AtMainMenu();
            game.Do($"type PortField {GameRun.FreePort()}");
            Click(game, "StartButton");
            // Frames at a user's pace: the loading view's fade-in swallows clicks for 150 ms, and hosting takes more frames than that.
            game.Until(() => { Thread.Sleep(40); return game.Do("click CancelButton").StartsWith("clicked"); }, "a click on Cancel");
            game.Until(() => game.Screen.Contains("MainMenuView") && !game.Screen.Contains("LoadingView"), "the main menu");
            // Ten more frames give any late alert or session view the chance to appear before the
            // checks below.
            game.Frames(10);

            Assert.DoesNotContain("AlertDialog", game.Screen);
            Assert.DoesNotContain("SessionView", game.Screen);
            Assert.Empty(World.All);
        }

        [Fact]
        public void EscapeOpensTheSessionMenuAndResumeOrEscapeClosesIt()
        {
            using var game = AtMainMenu();
            Host(game, GameRun.FreePort());
            const string free = "cursor: lockState=None visible=True", locked = "cursor: lockState=Locked visible=False";

            // The first pass closes the menu with Resume, the second with Escape. Both must lock
            // and hide the cursor again.
            for (var viaEscape = 0; viaEscape < 2; viaEscape++)
            {
                Escape(game);
                game.Until(() => game.Screen.Contains("#ResumeButton"), "the session menu");
                Assert.Contains(free, game.Screen);
                if (viaEscape == 1) Escape(game);
                else Click(game, "ResumeButton");
                game.Until(() => !game.Screen.Contains("#ResumeButton"), "the session menu to close");
                Assert.Contains(locked, game.Screen);
            }
        }

        [Fact]
        public void LeavingTheHostReturnsItToTheMenuAndTellsTheJoinedSide()
        {
            using var game = AtMainMenu();
            var port = GameRun.FreePort();
            Host(game, port);

            // The joined side gets its own state store, controller and view model, sharing the
            // app's input service, so its status and notification can be read apart from the
            // host's.
            var store = new StateStore<ApplicationState>(new ApplicationState { Status = ApplicationStatus.Idle });
            using var joined = new ApplicationController(store, Service<InputService>(), Joiner());
            var view = new ApplicationViewModel(store);
            game.Complete(joined.StartClientSession($"127.0.0.1:{port}"), "the join");
            Assert.Equal(ApplicationStatus.InSession, store.Current.Status);

            // The host leaves through the session menu and confirms.
            Escape(game);
            Click(game, "LeaveButton");
            Click(game, "Confirm");
            game.Until(() => game.Screen.Contains("MainMenuView") && !game.Screen.Contains("LoadingView"), "the host's main menu");
            game.Until(() => store.Current.Status == ApplicationStatus.Idle, "the joined side to stop");

            // The joined side must record that the host closed the session and show this message,
            // with no alert on the host's screen.
            Assert.True(store.Current.WasRemoteSessionClosed);
            Assert.Equal("The session has been closed by the host.", view.Notification.Message);
            Assert.DoesNotContain("AlertDialog", game.Screen);
            Assert.Empty(World.All);
        }

        [Fact]
        public void TheJoinedServiceIsToldOfADisconnectWhenTheServerWorldVanishes()
        {
            using var game = AtMainMenu();
            var port = GameRun.FreePort();
            Host(game, port);
            var joiner = Joiner();
            game.Complete(joiner.JoinAsync($"127.0.0.1:{port}", default), "the join");
            NetworkStreamDisconnectReason? reason = null;
            // The handler is attached after the join completes. Disposing the server world below
            // must then raise it.
            joiner.Disconnected += r => reason = r;

            Worlds(w => w.IsServer()).Single().Dispose();
            game.Until(() => reason != null, "the disconnect");
        }
    }
}
