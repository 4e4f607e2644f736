/*
 * View model for the loading screen whose only action passes a cancel request on to the
 * application controller. The ICommand attribute generates the RequestCancelCommand that
 * LoadingView runs.
 */
using Game.Modules.Application;
using Unity.AppUI.MVVM;
using Unity.Properties;

namespace Game.Modules.UI.Loading
{
    public partial class LoadingViewModel
    {
        readonly ApplicationController _applicationController;
        public LoadingViewModel(ApplicationController applicationController)
        {
            _applicationController = applicationController;
        }

        [ICommand]
        void RequestCancel()
        {
            _applicationController.CancelSessionStartup();
        }
    }
}
