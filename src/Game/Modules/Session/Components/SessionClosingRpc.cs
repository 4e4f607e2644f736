namespace Game.Modules.Session.Components
{
    /// <summary>
    /// Sent by the host to every connection before it stops the session.
    /// </summary>
    public struct SessionClosingRpc :
        global::Unity.NetCode.IRpcCommand,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
    }
}
