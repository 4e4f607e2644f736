/*
 * Session menu view model that closes the menu, starts leaving the session, and has an empty
 * settings action. All real work goes to the application controller.
 */
using System.Threading.Tasks;
using Game.Modules.Application;
using Unity.AppUI.MVVM;
using Unity.Properties;
using UnityEngine;

namespace Game.Modules.UI.Session.SessionMenu
{
    public partial class SessionMenuViewModel
    {
        readonly ApplicationController _applicationController;
        
        public SessionMenuViewModel(ApplicationController applicationController)
        {
            _applicationController = applicationController;
        }

        [ICommand]
        async Task RequestCloseSessionMenu()
        {
            // Defers the state change to the end of the frame, after the input event that
            // triggered it has finished dispatching.
            await Awaitable.EndOfFrameAsync();
            _applicationController.CloseSessionMenu();
        }

        /// <summary>
        /// Empty, so the menu's Settings button has no effect.
        /// </summary>
        [ICommand]
        void RequestOpenSettings()
        {

        }

        [ICommand]
        void RequestLeaveSession()
        {
            // The stop task is not awaited; it goes to LogExceptionsAndForget.
            _applicationController.StopSession().LogExceptionsAndForget();
        }
    }
}
