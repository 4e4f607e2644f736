/*
 * Immutable snapshot of application status, failure, disconnect details and session menu
 * visibility. Because every property is init-only, it changes only by creating a new instance.
 */
using Unity.NetCode;

namespace Game.Modules.Application
{
    public record ApplicationState
    {
        public ApplicationStatus Status { get; init; }

        public ApplicationFailureInfo Failure { get; init; }

        public NetworkStreamDisconnectReason? DisconnectReason { get; init; }

        public bool WasRemoteSessionClosed { get; init; }

        public bool IsSessionMenuOpen { get; init; }
    }
}
