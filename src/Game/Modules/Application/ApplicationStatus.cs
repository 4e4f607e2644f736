/*
 * Application lifecycle states, numbered 0 to 4 from Initializing to StoppingSession.
 */
namespace Game.Modules.Application
{
    public enum ApplicationStatus
    {
        Initializing = 0,
        Idle,
        StartingSession,
        InSession,
        StoppingSession
    }
}
