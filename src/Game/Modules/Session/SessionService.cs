/*
 * Runs the lifecycle of a networked play session on Unity NetCode for Entities worlds. Hosting
 * creates a listening server world and then a client world that joins it over loopback; joining
 * creates only a client world. Each start step polls ECS state once per frame until it reports
 * completion, and the cancellation token is checked between steps. One state field gates the
 * public entry points. Failure, cancellation, a local stop and remote notifications all end in
 * _CleanUp, which disposes the client world before the server world. Events tell subscribers about
 * remote closes and disconnects once teardown has finished.
 */
using System;
using System.Threading;
using Game.Modules.Application;
using Game.Modules.Core.ErrorHandling;
using Game.Modules.Core.NetCode;
using Game.Modules.Input;
using Game.Modules.Input.Systems;
using Game.Modules.Player.Components;
using Game.Modules.Session.Components;
using Game.Modules.Session.Systems;
using Unity.Collections;
using Unity.Entities;
using Unity.Entities.Serialization;
using Unity.NetCode;
using Unity.Networking.Transport;
using Unity.Scenes;
using UnityEngine;

namespace Game.Modules.Session
{
    public class SessionService
    {
        /// <summary>
        /// HostAsync and JoinAsync require Idle and StopAsync requires Running. Every teardown path
        /// returns to Idle only when _CleanUp finishes without throwing.
        /// </summary>
        enum SessionState
        {
            Idle,
            Starting,
            Cancelling,
            Running,
            Stopping
        }


        readonly SessionServiceConfiguration _serviceConfiguration;
        readonly IInputProvider              _inputProvider;

        /// <summary>
        /// Each world is assigned as soon as it is created, before any later step can fail. That
        /// way _CleanUp can dispose a partly started session; it sets both fields back to null.
        /// </summary>
        World _serverWorld = null;
        World _clientWorld = null;

        SessionState _sessionState = SessionState.Idle;

        /// <summary>
        /// Raised after both worlds are disposed, when the server announced it is closing; a local
        /// StopAsync does not raise it.
        /// </summary>
        public event Action                            RemoteSessionClosed;
        /// <summary>
        /// Raised after teardown when the client-side session system reports a disconnect while the
        /// session is Running. It passes on the reason that system gave.
        /// </summary>
        public event Action<NetworkStreamDisconnectReason> Disconnected;

        public SessionService(SessionServiceConfiguration serviceConfiguration, IInputProvider inputProvider)
        {
            _serviceConfiguration           = serviceConfiguration;
            _inputProvider = inputProvider;
        }

        /// <param name="port">The port to listen to connections on.</param>
        /// <param name="cancellationToken">A cancellation token used to cancel the process of hosting.</param>
        public async Awaitable HostAsync(ushort port, CancellationToken cancellationToken)
        {
            // The task completes only after the local player entity exists on the client, so
            // awaiting it means the session is ready to play. The server and the loopback client
            // share the same port.
            if (_sessionState != SessionState.Idle)
                throw new InvalidOperationException($"Session already exists: {_sessionState}");

            _sessionState = SessionState.Starting;

            try
            {
                await _StartServerAsync(port, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                await _StartClientAsync($"127.0.0.1:{port}", cancellationToken);

                _sessionState = SessionState.Running;
            }
            catch (OperationCanceledException)
            {
                // Cancellation disposes whatever worlds were created so far, returns to Idle and
                // rethrows, so the caller still sees OperationCanceledException. If teardown
                // itself throws, that exception goes to FatalErrorHandler and is thrown in place
                // of the cancellation.
                _sessionState = SessionState.Cancelling;
                try
                {
                    await _CleanUp();
                    _sessionState = SessionState.Idle;
                }
                catch (Exception ex)
                {
                    FatalErrorHandler.Handle(ex);
                    throw;
                }

                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and handled like a stop: worlds are disposed, state
                // goes back to Idle and the original exception is rethrown.
                Debug.LogException(ex);
                _sessionState = SessionState.Stopping;

                try
                {
                    await _CleanUp();
                    _sessionState = SessionState.Idle;
                }
                catch (Exception e)
                {
                    FatalErrorHandler.Handle(e);
                    throw;
                }

                throw;
            }
        }

        /// <param name="address">The address of the server to connect to.</param>
        /// <param name="cancellationToken">A cancellation token used to cancel the process of joining.</param>
        public async Awaitable JoinAsync(string address, CancellationToken cancellationToken)
        {
            // Uses the same state checks and failure paths as HostAsync, but only a client world
            // is created. The address is parsed with ApplicationConstants.DefaultServerPort passed
            // as the default port.
            if (_sessionState != SessionState.Idle)
                throw new InvalidOperationException($"Session already exists: {_sessionState}");

            _sessionState = SessionState.Starting;

            try
            {
                await _StartClientAsync(address, cancellationToken);

                _sessionState = SessionState.Running;
            }
            catch (OperationCanceledException)
            {
                _sessionState = SessionState.Cancelling;
                try
                {
                    await _CleanUp();
                    _sessionState = SessionState.Idle;
                }
                catch (Exception ex)
                {
                    FatalErrorHandler.Handle(ex);
                    throw;
                }

                throw;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                _sessionState = SessionState.Stopping;

                try
                {
                    await _CleanUp();
                    _sessionState = SessionState.Idle;
                }
                catch (Exception e)
                {
                    FatalErrorHandler.Handle(e);
                    throw;
                }

                throw;
            }
        }

        public async Awaitable StopAsync()
        {
            // Calling this while a start is still in progress throws, because the state is then
            // Starting. That start has to be cancelled through its token instead.
            if (_sessionState != SessionState.Running)
                throw new InvalidOperationException("There is no session to stop.");

            _sessionState = SessionState.Stopping;

            try
            {
                await _CleanUp();
                _sessionState = SessionState.Idle;
            }
            catch (Exception ex)
            {
                FatalErrorHandler.Handle(ex);
                throw;
            }
        }

        async Awaitable OnRemoteSessionClosing()
        {
            // This runs fire-and-forget from the client session system and returns quietly unless
            // Running. If a local stop or a disconnect has already begun teardown, nothing
            // happens.
            if (_sessionState != SessionState.Running)
                return;

            _sessionState = SessionState.Stopping;

            try
            {
                await _CleanUp();
                _sessionState = SessionState.Idle;
            }
            catch (Exception ex)
            {
                FatalErrorHandler.Handle(ex);
                throw;
            }

            // Raised only after both worlds are gone, so handlers see the service back in Idle.
            RemoteSessionClosed?.Invoke();
        }

        async Awaitable OnClientSessionDisconnect(NetworkStreamDisconnectReason reason)
        {
            // The first of these two handlers to run sets Stopping before its first await. A
            // disconnect that follows a remote close notification therefore raises only one of the
            // two events.
            if (_sessionState != SessionState.Running)
                return;

            _sessionState = SessionState.Stopping;

            try
            {
                await _CleanUp();
                _sessionState = SessionState.Idle;
            }
            catch (Exception ex)
            {
                FatalErrorHandler.Handle(ex);
                throw;
            }

            Disconnected?.Invoke(reason);
        }

        async Awaitable _StartServerAsync(ushort port, CancellationToken cancellationToken)
        {
            // Assigned to the field right away so that _CleanUp can dispose it if a later step
            // fails or is cancelled.
            _serverWorld = ClientServerBootstrap.CreateServerWorld("ServerWorld");
            cancellationToken.ThrowIfCancellationRequested(); // This is manual cancellation after world's creation because cancelling before creation leads to disaster.

            // Server start order is: configuration scene, listen on the port, default level.
            // SessionServerSystem is added only after all three complete.
            await _LoadEntitySceneAndWaitForCompletionAsync(_serverWorld, _serviceConfiguration.ConfigurationScene, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            await _RequestListenAndWaitForCompletionAsync(_serverWorld, port, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            await _LoadEntitySceneAndWaitForCompletionAsync(_serverWorld, _serviceConfiguration.DefaultLevel, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            DefaultWorldInitialization.AddSystemsToRootLevelSystemGroups(_serverWorld, typeof(SessionServerSystem));
        }

        async Awaitable _StartClientAsync(string address, CancellationToken cancellationToken)
        {
            // A parse failure throws InvalidOperationException, which the caller treats as a
            // general failure. Resolution runs before the client world exists, so a failure there
            // leaves no world to dispose.
            var serverAddress = ServerAddress.TryParse(address, ApplicationConstants.DefaultServerPort, out var result)
                ? result
                : throw new InvalidOperationException($"Failed to parse server address: {address}");
            var serverEndpoint = await serverAddress.ResolveAsync();
            cancellationToken.ThrowIfCancellationRequested();

            _clientWorld = ClientServerBootstrap.CreateClientWorld("ClientWorld");
            cancellationToken.ThrowIfCancellationRequested();

            await _LoadEntitySceneAndWaitForCompletionAsync(_clientWorld, _serviceConfiguration.ConfigurationScene, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The client connects in stages that depend on each other. First it connects until the
            // server holds the connection in Approval, then it sends approval until Connected,
            // then it loads the level and requests to enter the game.
            await _RequestConnectAndWaitUntilApprovalAsync(_clientWorld, serverEndpoint, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // A default ConnectionApprovalRequest is sent, with none of its fields set.
            await _RequestConnectionApprovalAndWaitForCompletionAsync(_clientWorld, default, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            await _LoadEntitySceneAndWaitForCompletionAsync(_clientWorld, _serviceConfiguration.DefaultLevel, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The name sent to the server is "EditorPlayer" in the editor and "Player" in a build.
            await _RequestEnterGameAndWaitForCompletionAsync(_clientWorld, UnityEngine.Application.isEditor ? "EditorPlayer" : "Player", cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The session system is added only after the local player exists. Its events are wired
            // to this service's handlers and run fire-and-forget through LogExceptionsAndForget,
            // so their exceptions do not reach the caller of HostAsync or JoinAsync.
            DefaultWorldInitialization.AddSystemsToRootLevelSystemGroups(_clientWorld, typeof(SessionClientServer));
            SessionClientServer sessionClientServer = _clientWorld.GetExistingSystemManaged<SessionClientServer>();
            sessionClientServer.Disconnected   += reason => OnClientSessionDisconnect(reason).LogExceptionsAndForget();
            sessionClientServer.SessionClosing += () => OnRemoteSessionClosing().LogExceptionsAndForget();
            // Input gathering gets its provider last, once the player and session system are in
            // place.
            _clientWorld.GetExistingSystemManaged<InputGatherSystem>().Initialize(_inputProvider);
        }

        async Awaitable _LoadEntitySceneAndWaitForCompletionAsync(World world, EntitySceneReference sceneReference, CancellationToken cancellationToken)
        {
            // The state is polled once per frame. Unloaded, Unloading, FailedLoadingSceneHeader or
            // LoadedWithSectionErrors throw. LoadedSuccessfully returns, and any other state keeps
            // waiting. A cancelled token ends the wait with OperationCanceledException.
            var sceneEntity = SceneSystem.LoadSceneAsync(world.Unmanaged, sceneReference);
            await Awaitable.NextFrameAsync(cancellationToken); // Otherwise LoadSceneAsync happens same frame as GetSceneStreamingState which leads to Unloaded
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sceneLoadState = SceneSystem.GetSceneStreamingState(world.Unmanaged, sceneEntity);
                if (sceneLoadState is SceneSystem.SceneStreamingState.Unloaded
                                   or SceneSystem.SceneStreamingState.Unloading
                                   or SceneSystem.SceneStreamingState.FailedLoadingSceneHeader
                                   or SceneSystem.SceneStreamingState.LoadedWithSectionErrors)
                    throw new InvalidOperationException($"Failed to load entity scene: {sceneLoadState}");

                if (sceneLoadState is SceneSystem.SceneStreamingState.LoadedSuccessfully)
                    break;

                await Awaitable.NextFrameAsync(cancellationToken);
            }
        }

        async Awaitable _RequestListenAndWaitForCompletionAsync(World world, ushort port, CancellationToken cancellationToken)
        {
            var entityManager = world.EntityManager;

            var networkStreamDriverQuery = entityManager.CreateEntityQuery(typeof(NetworkStreamDriver));
            var networkStreamDriverRW     = networkStreamDriverQuery.GetSingletonRW<NetworkStreamDriver>();
            // Connection approval is turned on in the server's driver before listening starts.
            // Clients therefore stop in the Approval state until their ConnectionApprovalRequest
            // has been handled.
            networkStreamDriverRW.ValueRW.RequireConnectionApproval = true;

            // The request entity carries its own result component, which the loop below polls.
            // Completed ends the wait, Pending keeps it going and any other state throws. AnyIpv4
            // listens on all IPv4 interfaces on the given port.
            var requestEntity = entityManager.CreateEntity(typeof(NetworkStreamRequestListen), typeof(NetworkStreamRequestListenResult));
            entityManager.SetComponentData(requestEntity, new NetworkStreamRequestListen { Endpoint = NetworkEndpoint.AnyIpv4.WithPort(port) });

            await Awaitable.NextFrameAsync(cancellationToken); // Otherwise RequestState fulfills too early (right with the creation request entity, where it throws NullReferenceException because of nothing to respond with -- probably bug in NetCode).

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var networkStreamRequestListenResult = entityManager.GetComponentData<NetworkStreamRequestListenResult>(requestEntity);

                if (networkStreamRequestListenResult.RequestState is NetworkStreamRequestListenResult.State.Completed)
                    break;

                if (networkStreamRequestListenResult.RequestState is not NetworkStreamRequestListenResult.State.Pending)
                    throw new InvalidOperationException($"Failed to start listening: {networkStreamRequestListenResult.RequestState}");

                await Awaitable.NextFrameAsync(cancellationToken);
            }
        }

        async Awaitable _RequestConnectAndWaitUntilApprovalAsync(World world, NetworkEndpoint endpoint, CancellationToken cancellationToken)
        {
            var entityManager = world.EntityManager;

            // ConnectionState is added to the request entity itself, so the loop can read the
            // connection's progress from that same entity.
            var requestConnectEntity = entityManager.CreateEntity(typeof(NetworkStreamRequestConnect), typeof(ConnectionState));
            entityManager.SetComponentData(requestConnectEntity, new NetworkStreamRequestConnect { Endpoint = endpoint });

            await Awaitable.NextFrameAsync(cancellationToken); // Otherwise RequestState fulfills too early (right with the creation request entity, where it throws NullReferenceException because of nothing to respond with -- probably bug in NetCode).

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var connectionState = entityManager.GetComponentData<ConnectionState>(requestConnectEntity);

                if (connectionState.CurrentState is ConnectionState.State.Approval)
                    break;

                // Connecting and Handshake are normal steps toward Approval. Any other state, such
                // as a disconnect, throws.
                if (connectionState.CurrentState is ConnectionState.State.Connecting or ConnectionState.State.Handshake)
                    await Awaitable.NextFrameAsync(cancellationToken);
                else
                    throw new InvalidOperationException($"Failed to connect: {connectionState.CurrentState}");
            }
        }

        async Awaitable _RequestConnectionApprovalAndWaitForCompletionAsync(World world, ConnectionApprovalRequest approvalRequest, CancellationToken cancellationToken)
        {
            var entityManager = world.EntityManager;

            // Pairing the request with SendRpcCommandRequest sends it to the server as an RPC.
            var requestEntity = entityManager.CreateEntity(typeof(ConnectionApprovalRequest), typeof(SendRpcCommandRequest));
            entityManager.SetComponentData(requestEntity, approvalRequest);

            await Awaitable.NextFrameAsync(cancellationToken);

            // Connection state should exist almost always after connection was successfully established.
            var query = entityManager.CreateEntityQuery(typeof(ConnectionState));
            // GetSingletonEntity requires exactly one entity with ConnectionState; this client
            // world creates one connection entity, in the connect step.
            var connectionEntity = query.GetSingletonEntity();

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var connectionState = entityManager.GetComponentData<ConnectionState>(connectionEntity);

                if (connectionState.CurrentState is ConnectionState.State.Connected)
                    break;

                // Approval means the server has not answered yet. Any state other than Approval or
                // Connected means the connection was rejected or dropped, and it throws.
                if (connectionState.CurrentState is ConnectionState.State.Approval)
                    await Awaitable.NextFrameAsync(cancellationToken);
                else
                    throw new InvalidOperationException($"Failed to approve connection: {connectionState.CurrentState}");
            }
        }

        async Awaitable _RequestEnterGameAndWaitForCompletionAsync(World world, FixedString128Bytes playerName, CancellationToken cancellationToken)
        {
            var entityManager = world.EntityManager;

            // Connection state should exist almost always after connection was successfully established.
            var query = entityManager.CreateEntityQuery(typeof(ConnectionState));
            var connectionEntity = query.GetSingletonEntity();

            entityManager.AddComponent<NetworkStreamInGame>(connectionEntity); // Command from game: do not wait for other clients, just spawn yourself only when ready

            // The EnterGameRequest RPC carries the player name. The wait below ends when an entity
            // with PlayerIdentity that this client owns appears in the client world.
            var rpcRequestEntity = entityManager.CreateEntity(typeof(EnterGameRequest), typeof(SendRpcCommandRequest));
            entityManager.SetComponentData(rpcRequestEntity, new EnterGameRequest { PlayerName = playerName });

            await Awaitable.NextFrameAsync(cancellationToken); // Otherwise NetworkStreamInGame fulfills too early

            var localPlayerQuery = entityManager.CreateEntityQuery(typeof(PlayerIdentity), typeof(GhostOwnerIsLocal));
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (0 < localPlayerQuery.CalculateEntityCount())
                    break;

                var connectionState = entityManager.GetComponentData<ConnectionState>(connectionEntity);

                // A connection that drops while waiting throws instead of looping. While the
                // connection stays up there is no timeout, so only cancellation ends the wait.
                if (connectionState.CurrentState != ConnectionState.State.Connected)
                    throw new InvalidOperationException($"Failed to enter game as connection lost: {connectionState.CurrentState}");

                await Awaitable.NextFrameAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Teardown disposes the client world first and the server world second, waiting for the
        /// end of a frame before each Dispose. It uses CancellationToken.None so it cannot be
        /// cancelled.
        /// </summary>
        async Awaitable _CleanUp()
        {
            bool clientWorldDisposed = false;

            if (_clientWorld is {IsCreated: true})
            {
                await Awaitable.EndOfFrameAsync(CancellationToken.None);
                _clientWorld.Dispose();
                clientWorldDisposed = true;
            }

            _clientWorld = null;

            if (_serverWorld is {IsCreated: true})
            {
                await Awaitable.EndOfFrameAsync(CancellationToken.None);

                // When a local client was disposed, two extra frames pass before the server counts
                // its remaining connections.
                if (clientWorldDisposed)
                {
                    await Awaitable.EndOfFrameAsync(CancellationToken.None);
                    await Awaitable.EndOfFrameAsync(CancellationToken.None);
                }
                
                // Clients are notified while the server world still exists. The wait lasts at most
                // 2 seconds of real time.
                await _NotifyClientsAboutClosingSessionAndWaitForTheirDisconnectOrTimeout(2f);

                await Awaitable.EndOfFrameAsync(CancellationToken.None);
                _serverWorld.Dispose();
            }

            // Both fields end up null whether or not a world was created, so the next HostAsync or
            // JoinAsync starts from empty.
            _serverWorld = null;
            
            await Awaitable.EndOfFrameAsync(CancellationToken.None);
        }

        async Awaitable _NotifyClientsAboutClosingSessionAndWaitForTheirDisconnectOrTimeout(float timeoutInSeconds)
        {
            // Reads _serverWorld directly, so it may only be called while the server world exists
            // and before it is disposed.
            var entityManager = _serverWorld.EntityManager;

            var query = entityManager.CreateEntityQuery(typeof(NetworkStreamConnection));
            int connectionsCount = query.CalculateEntityCount();

            // With no connections, no RPC is sent and the method returns at once.
            if (0 < connectionsCount)
            {
                // With no target connection set, NetCode sends this RPC to every connection.
                var rpcRequestEntity = entityManager.CreateEntity(typeof(SessionClosingRpc), typeof(SendRpcCommandRequest));

                // The deadline uses real time since startup, so Time.timeScale does not affect it.
                // With the 2 seconds from _CleanUp and a start at 10.0, it waits until the
                // connection count reaches zero or the clock passes 12.0, whichever comes first.
                double timeout = Time.realtimeSinceStartupAsDouble + timeoutInSeconds;
                while (0 < query.CalculateEntityCount() && Time.realtimeSinceStartupAsDouble < timeout)
                    await Awaitable.EndOfFrameAsync();
            }
        }
    }
}
