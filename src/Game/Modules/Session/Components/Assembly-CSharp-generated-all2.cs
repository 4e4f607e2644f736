using Unity.Jobs.LowLevel.Unsafe;
using Unity.Burst;
using UnityEngine;

namespace Game.Modules.Session.Components
{
    /// <summary>
    /// An approval RPC is the only kind accepted before the connection is approved. This struct
    /// therefore has to be sent first.
    /// </summary>
    public struct ConnectionApprovalRequest :
        global::Unity.NetCode.IApprovalRpcCommand,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public bool PleaseApproveMe;
    }
}
namespace Game.Modules.Session.Components
{
    /// <summary>
    /// The name travels in a FixedString128Bytes, so it has the same 125-byte limit as
    /// PlayerIdentity.Name.
    /// </summary>
    public struct EnterGameRequest :
        global::Unity.NetCode.IRpcCommand,
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Collections.FixedString128Bytes PlayerName;
    }
}
namespace Game.Modules.Session.Components
{
    public struct SessionConfiguration :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Entities.Entity PlayerPrefab;
    }
}
namespace Game.Modules.UI.Application
{
    public enum ApplicationScreen
    {
        MainMenu = 0,
        LoadingCancellable,
        LoadingUncancellable,
        Session,
    }
}
namespace Game.Modules.UI.Common
{
    public interface IScreenViewItem
    {
        void OnEntering();
        void OnEnter();
        void OnExiting();
        void OnExit();
    }
}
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
