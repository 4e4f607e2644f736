/*
 * In-session menu that is shown and hidden by its owner through Open and Close. Hiding adds the
 * is-hidden class, and display becomes None only once a transition ends with resolved opacity at
 * zero, or at once if there is no parent. A cancel navigation event on the view, or the Resume
 * button, requests closing through the view model. Leaving needs confirmation in a modal that is
 * kept in a field so Close can dismiss it.
 */
using Game.Modules.UI.Common;
using Unity.AppUI.UI;
using UnityEngine.UIElements;
using Button = Unity.AppUI.UI.Button;

namespace Game.Modules.UI.Session.SessionMenu
{
    public class SessionMenuView : UxmlTemplateView
    {
        readonly SessionMenuViewModel _viewModel;
        VisualElement _sessionMenu;
        Button _resumeButton;
        Button _settingsButton;
        Button _leaveButton;
        /// <summary>
        /// The currently shown leave confirmation, or null; cleared by its own dismissed handler.
        /// </summary>
        Modal _leaveSessionModal;

        public SessionMenuView(SessionMenuViewModel viewModel, UITemplates uiTemplates)
            : base(uiTemplates.SessionMenu)
        {
            _viewModel = viewModel;
            _sessionMenu = this.Q<VisualElement>("SessionMenu");
            _sessionMenu.RegisterCallback<TransitionEndEvent>(OnSessionMenuTransitionEnd);
            _resumeButton = this.Q<Button>("ResumeButton");
            _resumeButton.clicked += _viewModel.RequestCloseSessionMenuCommand.Execute;
            _settingsButton = this.Q<Button>("SettingsButton");
            _settingsButton.clicked += _viewModel.RequestOpenSettingsCommand.Execute;
            _leaveButton = this.Q<Button>("LeaveButton");
            _leaveButton.clicked += ShowLeaveSessionConfirmationDialog;

            focusable = true;
            // Focusable so SessionView can focus it and it receives NavigationCancelEvent;
            // tabIndex -1 keeps it out of tab order.
            tabIndex = -1;
            RegisterCallback<NavigationCancelEvent>(evt =>
            {
                _viewModel.RequestCloseSessionMenuCommand.Execute();
                // Stops the cancel from reaching ancestors once it has been handled as a close.
                evt.StopPropagation();
            });
        }

        public void Open()
        {
            SetEnabled(true);
            // Display is restored before the class is removed, so the element is laid out again
            // while the hidden styling is being removed.
            _sessionMenu.style.display = DisplayStyle.Flex;
            _sessionMenu.RemoveFromClassList("is-hidden");
        }

        public void Close()
        {
            // A pending leave confirmation is dismissed so it does not stay open over a closed
            // menu.
            _leaveSessionModal?.Dismiss();

            SetEnabled(false);
            _sessionMenu.AddToClassList("is-hidden");

            // Without a parent no transition runs and no style is resolved, so the hide is
            // finished directly.
            if (parent == null)
            {
                _sessionMenu.style.display = DisplayStyle.None;
            }
        }

        void OnSessionMenuTransitionEnd(TransitionEndEvent evt = null)
        {
            // Transitions end both when showing and when hiding; only one that leaves the menu
            // fully transparent finishes the hide.
            if (_sessionMenu.resolvedStyle.opacity <= 0.0f)
            {
                _sessionMenu.style.display = DisplayStyle.None;
            }
        }

        void ShowLeaveSessionConfirmationDialog()
        {
            SetEnabled(false);

            var dialog = new AlertDialog
            {
                title = "Leave session",
                description = "Are you sure you want to leave this session?",
                variant = AlertSemantic.Destructive
            };
            dialog.SetPrimaryAction(1, "Confirm", _viewModel.RequestLeaveSessionCommand.Execute);
            dialog.SetCancelAction(0, "Cancel");

            // Stored so Close can dismiss it.
            _leaveSessionModal = Modal.Build(this, dialog);
            _leaveSessionModal.dismissed += (modal, _) =>
            {
                // Clears the field only if it still refers to this modal, so a newer modal stays
                // tracked; the view is enabled again either way.
                if (_leaveSessionModal == modal)
                {
                    _leaveSessionModal = null;
                }
                SetEnabled(true);
            };
            _leaveSessionModal.Show();
        }
    }
}
