/*
 * Loading screen built from the Loading template. It lets callers show or hide its cancel button
 * and, on a click, forwards a cancel request to the view model.
 */
using Game.Modules.UI.Common;
using Unity.AppUI.Navigation;
using Unity.AppUI.UI;
using UnityEngine.UIElements;
using Button = Unity.AppUI.UI.Button;

namespace Game.Modules.UI.Loading
{
    public class LoadingView : UxmlTemplateView
    {
        public bool ShowCancelButton
        {
            // The button is looked up by name on every access.
            get => this.Q<Button>("CancelButton").visible;
            set => this.Q<Button>("CancelButton").visible = value;
        }

        public LoadingView(LoadingViewModel viewModel, UITemplates uiTemplates)
            : base(uiTemplates.Loading)
        {
            this.Q<Button>("CancelButton").clicked += () =>
            {
                // Disabled before the command runs so repeated clicks send only one cancel;
                // nothing here enables it again.
                this.Q<Button>("CancelButton").SetEnabled(false);
                viewModel.RequestCancelCommand.Execute();
            };
        }
    }
}
