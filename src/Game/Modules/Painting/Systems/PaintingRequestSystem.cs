namespace Game.Modules.Painting.Systems;

using Game.Modules.Painting.Components;
using Game.Modules.Player.Systems;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.NetCode;

/// <summary>
/// The client keeps track of painting requests received from the server, as well as its own painting
/// requests, to see if its painting logic was correct.
/// </summary>
[WorldSystemFilter(WorldSystemFilterFlags.ClientSimulation)]
[UpdateInGroup(typeof(PredictedFixedStepSimulationSystemGroup))]
[UpdateAfter(typeof(PlayerPaintingSystem))]
[UpdateBefore(typeof(PaintingControlSystem))]
[BurstCompile]
public partial struct PaintingRequestSystem : ISystem
{
    private const uint HistorySize = 128;

    /// <summary>
    /// Store painting requests on NetworkTick so they can be given to other systems to compare against,
    /// or to create actual painters.
    /// </summary>
    private NativeParallelMultiHashMap<NetworkTick, StoredRequest> _requestsByTick;
    private NetworkTick _oldestTickStored;

    /// <summary>
    /// A request stored with its corresponding painter (so that the actual painter can be constructed later).
    /// </summary>
    private struct StoredRequest
    {
        public Entity Painter;
        public PaintingRequest PaintingRequest;
    }

    [BurstCompile]
    public void OnCreate(ref SystemState state)
    {
        state.RequireForUpdate<NetworkTime>();
        state.RequireForUpdate<NetworkStreamInGame>();

        _requestsByTick = new(4096, Allocator.Persistent);
    }

    [BurstCompile]
    public void OnDestroy(ref SystemState state)
    {
        _requestsByTick.Dispose();
    }

    [BurstCompile]
    public void OnUpdate(ref SystemState state)
    {
        // All stored requests are keyed by the server tick being predicted, not by local frame
        // count.
        var now = SystemAPI.GetSingleton<NetworkTime>().ServerTick;

        // Set initial tick value in case we're on a client who just joined and only a couple of ticks have happened
        if (!_oldestTickStored.IsValid)
            _oldestTickStored = now;

        // Remove old ticks
        while (HistorySize < now.TicksSince(_oldestTickStored))
        {
            // Removes every entry stored under this tick, then advances by one, so the history
            // keeps at most HistorySize + 1 ticks, for example ticks 872 to 1000 when now is 1000.
            _requestsByTick.Remove(_oldestTickStored);
            _oldestTickStored.Increment();
        }

        // Store painting requests that aren't simulated
        var serverRequests = new NativeHashMap<Entity, PaintingRequest>(64, Allocator.TempJob);
        // Entries added under this tick here are those not removed on an earlier pass over the
        // same tick, so stored requests for non-simulated painters survive to be applied below.
        if (_requestsByTick.TryGetFirstValue(now, out var request, out var iterator))
        {
            do
            {
                // Only entries for the current tick are scanned; a request whose painter is
                // simulated here was recorded by this client's own prediction, so it is dropped
                // before the query below records it again for this tick.
                if (SystemAPI.IsComponentEnabled<Simulate>(request.Painter))
                {
                    // Remove incorrectly predicted painting requests (especially if new painting requests are received)
                    _requestsByTick.Remove(iterator);
                }
                else
                {
                    // Store server painters to be synced with clients later
                    serverRequests.Add(request.Painter, request.PaintingRequest);
                }
            } while (_requestsByTick.TryGetNextValue(out request, ref iterator));
        }

        // Apply request values
        foreach (var (painterRequest, painterRequestEnabled, painterSimulateEnabled, entity)
            in SystemAPI.Query<RefRO<PaintingRequest>, EnabledRefRO<PaintingRequest>, EnabledRefRO<Simulate>>().WithEntityAccess())
        {
            // Simulated painters are predicted locally, so their enabled requests are recorded to
            // be compared against later instead of being overwritten.
            if (painterSimulateEnabled.ValueRO)
            {
                // Store one-time requests
                if (painterRequestEnabled.ValueRO)
                {
                    _requestsByTick.Add(now, new StoredRequest
                    {
                        Painter = entity,
                        PaintingRequest = painterRequest.ValueRO,
                    });
                }
            }
            else
            {
                // Clients should set painting requests to server values (if available), and construct
                // painters from them, in order for them to feel immediate for remote players.
                if (serverRequests.TryGetValue(entity, out var serverRequest))
                {
                    // Remote painters take the stored value and are enabled, so a painter can be
                    // built from it on this tick.
                    SystemAPI.SetComponent(entity, serverRequest);
                    SystemAPI.SetComponentEnabled<PaintingRequest>(entity, true);
                }
                // If the server doesn't have a painting request (for instance, if the inputs are buffered),
                // make sure to disable this incorrectly predicted request.
                else SystemAPI.SetComponentEnabled<PaintingRequest>(entity, false);
            }
        }

        // The map is allocated each update and must be disposed here to avoid a leak.
        serverRequests.Dispose();
    }
}
