using Game.Modules.Player.Components;
using Game.Modules.Session.Components;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;
using Unity.Networking.Transport;
using UnityEngine;
using UnityEngine.Scripting;

namespace Game.Modules.Session.Systems
{
    [DisableAutoCreation]
    [WorldSystemFilter(WorldSystemFilterFlags.ServerSimulation)]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(NetworkReceiveSystemGroup))]
    public partial class SessionServerSystem : SystemBase
    {
        /// <summary>
        /// Keeps track of which <see cref="NetworkConnection"/>s have already had <see cref="ConnectionApprovalRequest"/> packets processed this same frame. Without 
        /// this, due to the asynchronous nature of adding components with <see cref="EntityCommandBuffer"/>s, we may have conflicts where we think a 
        /// <see cref="NetCode.NetworkStreamRequestDisconnect"/> hasn't happened yet but has this same frame, and vice versa.
        /// <para></para>
        /// This only needs to keep track of processed entities for 1 update tick, so we can just clear it every update cycle. Though we keep this as not to have to 
        /// reinstantiate it every update.
        /// </summary>
        private readonly HashSet<Entity> _processedEntities = new();

        /// <summary>
        /// Keeps track of which <see cref="NetworkConnection"/>s have been approved via <see cref="ApproveConnection"/> in the current update cycle, whose
        /// <see cref="ConnectionApproved"/> component may not have been added yet by the <see cref="EntityCommandBuffer"/>.
        /// </summary>
        private readonly HashSet<Entity> _approvedEntities = new();

        [Preserve]
        protected override void OnCreate()
        {
            // The system does not update until both singletons exist, which lets GetRemoteEndPoint
            // and SpawnPlayer call GetSingleton without checking first.
            RequireForUpdate<NetworkStreamDriver>();
            RequireForUpdate<SessionConfiguration>();
        }

        [Preserve]
        protected override void OnUpdate()
        {
            // Commands recorded here play back at the end of the simulation group, so
            // ConnectionApproved and NetworkStreamInGame added this update are not seen by
            // HasComponent until then. The two sets stand in for them in the meantime.
            EntityCommandBuffer entityCommandBuffer = SystemAPI
                .GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
                .CreateCommandBuffer(World.Unmanaged);
            
            // Handle RPCs related to connection approval
            HandleConnectionApprovalRequests(entityCommandBuffer);
            // Handle RPCs related to requests to enter the game
            HandleEnterGameRequests(entityCommandBuffer);
        }

        /// <summary>
        /// Handle connection approval requests.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        private void HandleConnectionApprovalRequests(EntityCommandBuffer ecb)
        {
            // Both sets hold state for one update only. _approvedEntities is cleared here and not
            // in HandleEnterGameRequests, because the enter-game pass must still see this update's
            // approvals.
            _processedEntities.Clear();
            _approvedEntities.Clear();
            
            foreach ((RefRO<ConnectionApprovalRequest> approvalRequest, 
                      RefRO<ReceiveRpcCommandRequest> rpcRequest, 
                      Entity entity) in SystemAPI.Query<RefRO<ConnectionApprovalRequest>,
                                                        RefRO<ReceiveRpcCommandRequest>>()
                                                 .WithEntityAccess())
            {
                HandleConnectionApproval(ecb, rpcRequest, approvalRequest);
                // The request entity is destroyed through the buffer, so it is handled exactly
                // once, after playback.
                ecb.DestroyEntity(entity);
            }
        }

        /// <summary>
        /// Handle connection approval.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="rpcRequest">A <see cref="ConnectionApprovalRequest"/> rpc request.</param>
        /// <param name="approvalRequest">The rpc data that was received with the <see cref="ConnectionApprovalRequest"/>.</param>
        private void HandleConnectionApproval(EntityCommandBuffer ecb, RefRO<ReceiveRpcCommandRequest> rpcRequest, RefRO<ConnectionApprovalRequest> approvalRequest)
        {
            Entity requestSource = rpcRequest.ValueRO.SourceConnection;
            
            // A connection listed in _processedEntities has already sent a request this update,
            // whatever its outcome. Any further request from it in the same update is therefore
            // rejected.
            if (IsConnectionAlreadyApproved(requestSource))
            {
                RejectConnection(ecb, requestSource);
                Debug.LogWarning($"Connection rejected, as it was already approved. ({GetRemoteEndPoint(requestSource)})");
            }
            else if (!ValidateConnectionApprovalRequest(approvalRequest.ValueRO))
            {
                RejectConnection(ecb, requestSource);
                Debug.LogWarning($"Connection rejected due to invalid approval request. ({GetRemoteEndPoint(requestSource)})");
            }
            else
            {
                ApproveConnection(ecb, requestSource);
            }
            
            // The connection is recorded after every outcome, including rejection. A duplicate
            // request later in the same query is then caught by IsConnectionAlreadyApproved.
            _processedEntities.Add(requestSource);
        }

        /// <summary>
        /// Check if the given <see cref="connection"/> has already been passed in our <see cref="ConnectionApproved"/> component, or has been added via a 
        /// <see cref="ApproveConnection"/> call in this update cycle.
        /// <para></para>
        /// Takes into consideration <see cref="EntityCommandBuffer"/> requests not completing yet when checking for added <see cref="ConnectionApproved"/> components.
        /// </summary>
        /// <param name="connection">The connection to check as being approved or not.</param>
        /// <returns>Whether the connection has already passed the <see cref="ConnectionApproved"/> component or has been approved in this update cycle.</returns>
        private bool IsConnectionAlreadyApproved(Entity connection)
        {
            return _processedEntities.Contains(connection) || SystemAPI.HasComponent<ConnectionApproved>(connection);
        }

        /// <summary>
        /// Validate that a connection approval request rpc is valid.
        /// </summary>
        /// <param name="approvalRequest">The connection approval data to use for validation.</param>
        /// <returns>Whether or not the connection approval request is valid.</returns>
        private bool ValidateConnectionApprovalRequest(ConnectionApprovalRequest approvalRequest)
        {
            return true;
        }

        /// <summary>
        /// Reject the connection with the given entity.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="connection">The connection to reject.</param>
        private void RejectConnection(EntityCommandBuffer ecb, Entity connection)
        {
            // Every rejection in this system uses ApprovalFailure, including rejections from the
            // enter-game checks.
            ecb.AddComponent(connection, new NetworkStreamRequestDisconnect
            {
                Reason = NetworkStreamDisconnectReason.ApprovalFailure
            });
        }

        /// <summary>
        /// Approve the connection with the given entity.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="connection">The connection to approve.</param>
        private void ApproveConnection(EntityCommandBuffer ecb, Entity connection)
        {
            ecb.AddComponent<ConnectionApproved>(connection);
            // ConnectionApproved is not visible until the buffer plays back, so this set lets
            // HandleEnterGame accept an enter request that arrives in the same update as its
            // approval.
            _approvedEntities.Add(connection);
        }

        /// <summary>
        /// Get the remote <see cref="NetworkEndpoint"/> for the given <see cref="connection"/>.
        /// </summary>
        /// <param name="connection">The connection to get the remote end point of.</param>
        /// <returns>The remote <see cref="NetworkEndpoint"/> address of the given <see cref="connection"/>.</returns>
        private NetworkEndpoint GetRemoteEndPoint(Entity connection)
        {
            // The connection entity must carry NetworkStreamConnection, or GetComponent throws.
            return SystemAPI.GetSingleton<NetworkStreamDriver>()
                            .GetRemoteEndPoint(SystemAPI.GetComponent<NetworkStreamConnection>(connection));
        }

        /// <summary>
        /// Handle requests to enter the game.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        private void HandleEnterGameRequests(EntityCommandBuffer ecb)
        {
            // The set is reused for a different purpose from here on. It now tracks connections
            // that sent an enter-game request this update, so it must be cleared after the
            // approval pass has finished with it.
            _processedEntities.Clear();
            
            foreach ((RefRO<EnterGameRequest> enterGameRequest, 
                      RefRO<ReceiveRpcCommandRequest> rpcRequest, 
                      Entity entity) in SystemAPI.Query<RefRO<EnterGameRequest>,
                                                        RefRO<ReceiveRpcCommandRequest>>()
                                                 .WithEntityAccess())
            {
                HandleEnterGame(ecb, enterGameRequest, rpcRequest);
                ecb.DestroyEntity(entity);
            }
        }

        /// <summary>
        /// Handle a enter game request.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="enterGameRequest">The rpc request to enter the game.</param>
        /// <param name="rpcRequest">The received rpc request from the client.</param>
        private void HandleEnterGame(EntityCommandBuffer ecb, RefRO<EnterGameRequest> enterGameRequest, RefRO<ReceiveRpcCommandRequest> rpcRequest)
        {
            Entity requestSource = rpcRequest.ValueRO.SourceConnection;
            
            // A connection counts as approved if it was approved earlier, shown by the component,
            // or during this update, shown by the set.
            if (!_approvedEntities.Contains(requestSource) && !SystemAPI.HasComponent<ConnectionApproved>(requestSource))
            {
                RejectConnection(ecb, requestSource);
                Debug.LogWarning($"Connection rejected, as it was not approved. ({GetRemoteEndPoint(requestSource)})");
            }
            else if (IsConnectionAlreadyInGame(requestSource))
            {
                RejectConnection(ecb, requestSource);
                Debug.LogWarning($"Connection rejected, as it was already in game. ({GetRemoteEndPoint(requestSource)})");
            }
            else
            {
                EnterConnectionInGame(ecb, requestSource);
                SpawnPlayer(ecb, enterGameRequest.ValueRO.PlayerName, requestSource);
            }
            
            // The connection is recorded after rejection too. Any second enter request from it
            // this update then fails IsConnectionAlreadyInGame.
            _processedEntities.Add(requestSource);
        }

        /// <summary>
        /// Check if a given <see cref="connection"/> has already entered the game.
        /// <para></para>
        /// Takes into consideration <see cref="EntityCommandBuffer"/> requests not completing yet when checking for added <see cref="NetworkStreamInGame"/> components.
        /// </summary>
        /// <param name="connection">The connection to check the game state of.</param>
        /// <returns>Whether the connection is already in the game or not.</returns>
        private bool IsConnectionAlreadyInGame(Entity connection)
        {
            return _processedEntities.Contains(connection) || SystemAPI.HasComponent<NetworkStreamInGame>(connection);
        }

        /// <summary>
        /// Enter the given <see cref="connection"/> into the game.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="connection">The connection to enter into the game.</param>
        private static void EnterConnectionInGame(EntityCommandBuffer ecb, Entity connection)
        {
            ecb.AddComponent<NetworkStreamInGame>(connection);
        }

        /// <summary>
        /// Spawn the player for the given <see cref="connection"/>.
        /// </summary>
        /// <param name="ecb">An allocated entity command buffer.</param>
        /// <param name="name">The player name.</param>
        /// <param name="connection">The connection to spawn the player for.</param>
        private void SpawnPlayer(EntityCommandBuffer ecb, FixedString128Bytes name, Entity connection)
        {
            SessionConfiguration config = SystemAPI.GetSingleton<SessionConfiguration>();

            // The returned entity is a deferred placeholder that only this buffer can use.
            // Playback remaps it in the AppendToBuffer and SetComponent calls below.
            Entity player = ecb.Instantiate(config.PlayerPrefab);

            // Add the player to the network stream linked entity group of the connection so when it disconnects, we destruct all related instances also
            ecb.AppendToBuffer(connection, new LinkedEntityGroup { Value = player });
            // SetComponent needs the prefab to already have GhostOwner and PlayerIdentity, or
            // playback fails. The NetworkId assigns ownership of the ghost to the requesting
            // client.
            ecb.SetComponent(player, new GhostOwner { NetworkId = SystemAPI.GetComponent<NetworkId>(connection).Value });
            ecb.SetComponent(player, new PlayerIdentity { Name = name });
        }
    }
}
