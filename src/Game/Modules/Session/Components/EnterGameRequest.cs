/*
 * RPC carrying the joining player's name in a fixed 128-byte string.
 */
namespace Game.Modules.Session.Components
{
    public struct EnterGameRequest :
        global::Unity.NetCode.IRpcCommand,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Collections.FixedString128Bytes PlayerName;
    }
}
