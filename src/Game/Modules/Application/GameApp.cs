/*
 * Application root: it resolves the controller, input service and root view from the container,
 * shows the view, and then starts the controller. On disposal it releases those three before the
 * base app.
 */
using Unity.AppUI.MVVM;
using Game.Modules.Input;
using Game.Modules.UI;
using Game.Modules.UI.Application;

namespace Game.Modules.Application
{
    public class GameApp : App
    {
        public static new GameApp current => (GameApp) App.current;

        ApplicationController _applicationController;
        InputService _inputService;
        ApplicationView _applicationView;

        public override void InitializeComponent()
        {
            services.GetRequiredService<IServiceCollection>().AddSingleton<System.IServiceProvider>(services);

            _applicationController = services.GetRequiredService<ApplicationController>();
            _inputService = services.GetRequiredService<InputService>();
            _applicationView = services.GetRequiredService<ApplicationView>();

            rootVisualElement = _applicationView;

            _applicationController.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            _inputService?.Dispose();
            _applicationView?.Dispose();
            _applicationController?.Dispose();

            base.Dispose(disposing);
        }
    }
}
