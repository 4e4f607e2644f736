/*
 * The player's chosen paint colour: one replicated Rgb24 ghost field whose parts share one change
 * bit.
 */
namespace Game.Modules.Player.Components
{
    public struct PlayerPaintingColor :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        [global::Unity.NetCode.GhostField(
            Composite = true
        )]
        public global::Game.Modules.Painting.Rgb24 Value;
    }
}
