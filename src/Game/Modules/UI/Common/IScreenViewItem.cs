/*
 * Four callbacks a screen item gets around entering and exiting.
 */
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
