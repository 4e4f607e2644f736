/*
 * Failure kinds: Uncategorized is 0, and Session is 1 << 0, that is 1.
 */
namespace Game.Modules.Application
{
    public enum ApplicationFailureCategory
    {
        Uncategorized = 0,
        Session = 1 << 0
    }
}
