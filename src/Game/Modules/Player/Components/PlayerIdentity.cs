/*
 * The player's name as a replicated ghost field, held in a fixed 128-byte string.
 */
namespace Game.Modules.Player.Components
{
    public struct PlayerIdentity :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        [global::Unity.NetCode.GhostField]
        public global::Unity.Collections.FixedString128Bytes Name;
    }
}
