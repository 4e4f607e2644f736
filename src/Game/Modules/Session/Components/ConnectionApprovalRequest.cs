/*
 * Approval RPC with a single bool, sent during Netcode's connection approval step.
 */
namespace Game.Modules.Session.Components
{
    public struct ConnectionApprovalRequest :
        global::Unity.NetCode.IApprovalRpcCommand,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public bool PleaseApproveMe;
    }
}
