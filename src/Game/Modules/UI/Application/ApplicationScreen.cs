/*
 * Screens the application UI can show, numbered 0 to 3.
 */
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
