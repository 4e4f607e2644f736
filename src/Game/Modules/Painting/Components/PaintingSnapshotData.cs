/*
 * ECS component pairing a NetworkTick with a PaintingProcess and a PaintingState. None of its
 * fields is a GhostField.
 */
namespace Game.Modules.Painting.Components
{
    public struct PaintingSnapshotData :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.NetCode.NetworkTick Tick;

        public global::Game.Modules.Painting.Components.PaintingProcess Process;

        public global::Game.Modules.Painting.Components.PaintingState State;
    }
}
