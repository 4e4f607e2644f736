/*
 * Main menu view model whose commands start a host or client session through the application
 * controller, or quit. The session tasks are not awaited but handed to LogExceptionsAndForget, so
 * commands return at once.
 */
using Game.Modules.Application;
using Game.Modules.Core.State;
using Unity.AppUI.MVVM;
using Unity.Properties;
using UnityEngine;

namespace Game.Modules.UI.MainMenu
{
    public partial class MainMenuViewModel
    {
        readonly IStateProvider<ApplicationState> _applicationStateProvider;
        readonly ApplicationController _applicationController;

        public MainMenuViewModel(IStateProvider<ApplicationState> applicationStateProvider, ApplicationController applicationController)
        {
            _applicationStateProvider = applicationStateProvider;
            _applicationController = applicationController;
        }

        [ICommand]
        void RequestCreateGame(ushort port)
        {
            // The port has already been range-checked by the view before this runs.
            _applicationController.StartHostSession(port).LogExceptionsAndForget();
        }

        [ICommand]
        void RequestJoinGame(string address)
        {
            _applicationController.StartClientSession(address).LogExceptionsAndForget();
        }

        /// <summary>
        /// Empty, so the Settings button has no effect.
        /// </summary>
        [ICommand]
        void RequestOpenSettings()
        {

        }

        [ICommand]
        void RequestQuit()
        {
            // Ends the player; it does nothing inside the editor.
            UnityEngine.Application.Quit();
        }
    }
}
