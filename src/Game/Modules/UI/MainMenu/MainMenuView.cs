/*
 * Main menu screen wiring its template's fields and buttons to view-model commands. Hosting uses
 * the port field, joining uses the address field, and each button is enabled only while its input
 * is valid. Quitting first asks for confirmation in a modal dialog, and the whole view stays
 * disabled until that dialog is dismissed.
 */
using Game.Modules.Application;
using Game.Modules.Core.NetCode;
using Game.Modules.UI.Common;
using Unity.AppUI.UI;
using UnityEngine;
using UnityEngine.UIElements;
using Button = Unity.AppUI.UI.Button;
using TextField = Unity.AppUI.UI.TextField;

namespace Game.Modules.UI.MainMenu
{
    public class MainMenuView : UxmlTemplateView, IScreenViewItem
    {
        readonly MainMenuViewModel _viewModel;

        public MainMenuView(MainMenuViewModel viewModel, UITemplates uiTemplates)
            : base(uiTemplates.MainMenu)
        {
            _viewModel = viewModel;

            var portField = this.Q<IntField>("PortField");
            var startButton = this.Q<Button>("StartButton");

            portField.value = ApplicationConstants.DefaultServerPort;
            // Runs during editing, so Start is disabled as soon as the port leaves 1 to 65535.
            portField.RegisterValueChangingCallback((evt) => startButton.SetEnabled(evt.newValue is >= 1 and <= ushort.MaxValue));
            // The range check above is what keeps the ushort cast on in-range values.
            startButton.clicked += () => _viewModel.RequestCreateGameCommand.Execute((ushort)portField.value);

            var addressField = this.Q<TextField>("AddressField");
            var connectButton = this.Q<Button>("ConnectButton");

            addressField.validateValue += (value) =>
            {
                // Applies the same parse rules a join would, with the default port as fallback,
                // and also toggles the connect button.
                var valid = ServerAddress.TryParse(value, ApplicationConstants.DefaultServerPort, out _);
                connectButton.SetEnabled(valid);
                return valid;
            };
            connectButton.clicked += () => _viewModel.RequestJoinGameCommand.Execute(addressField.value);

            this.Q<Button>("SettingsButton").clicked += _viewModel.RequestOpenSettingsCommand.Execute;
            this.Q<Button>("QuitButton").clicked += ShowQuitConfirmationDialog;
        }

        /// <summary>
        /// The screen lifecycle hooks need no work here.
        /// </summary>
        public void OnEntering() { }
        public void OnEnter() { }

        private void ShowQuitConfirmationDialog()
        {
            // Disabling the view blocks menu input while the dialog is open; the dismissed handler
            // enables it again.
            SetEnabled(false);

            var dialog = new AlertDialog()
            {
                title = "Quit",
                description = "Are you sure you want to quit?",
                variant = AlertSemantic.Destructive
            };
            dialog.SetPrimaryAction(1, "Confirm", _viewModel.RequestQuitCommand.Execute);
            dialog.SetCancelAction(0, "Cancel");

            var modal = Modal.Build(this, dialog);
            modal.dismissed += (_, _) => SetEnabled(true);
            modal.Show();
        }

        public void OnExiting() { }
        public void OnExit() { }
    }
}
