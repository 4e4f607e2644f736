/*
 * Top-level UI view that turns ApplicationViewModel changes into screen switches and notification
 * dialogs. It clones its template, finds the ScreenView named ScreenHost and shows a plain
 * background view until the first Screen change arrives. Each later Screen value is mapped to a
 * view, resolved lazily from the service provider, and passed to ScreenView.SwitchTo with a mode
 * chosen from whichever view is current. Some cached view fields are cleared in SwitchTo
 * completion callbacks, so the next request for that screen resolves a fresh instance.
 */
using System;
using Game.Modules.UI.Common;
using Game.Modules.UI.Loading;
using Game.Modules.UI.MainMenu;
using JetBrains.Annotations;
using Unity.AppUI.MVVM;
using Unity.AppUI.UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace Game.Modules.UI.Application;

public class ApplicationView : UxmlTemplateView, IDisposable
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Owned here: Dispose unsubscribes from it and then disposes it.
    /// </summary>
    private readonly ApplicationViewModel _viewModel;

    private ScreenView _screenHost;
    /// <summary>
    /// Placeholder shown from construction until the first switch away from it; the field is set to
    /// null once that switch completes.
    /// </summary>
    [CanBeNull] private VisualElement _defaultView;

    [CanBeNull] private VisualElement _mainMenuView;
    [CanBeNull] private VisualElement _loadingView;
    [CanBeNull] private VisualElement _sessionView;

    [CanBeNull] private Modal _notificationModal;

    public ApplicationView(
        IServiceProvider serviceProvider,
        ApplicationViewModel viewModel,
        UITemplates uiTemplates
    ) : base(uiTemplates.Application)
    {
        _serviceProvider = serviceProvider;
        _viewModel = viewModel;
        // Fails at construction if the template lacks the host, since every screen switch goes
        // through it.
        _screenHost = this.Q<ScreenView>("ScreenHost") ?? throw new InvalidOperationException("ScreenHost not found.");

        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        _defaultView = CreateDefaultView();
        _screenHost.SwitchTo(_defaultView, ScreenView.SwitchMode.InstantReplace);
        // Absolute-positions the placeholder so it covers the whole host.
        _defaultView.StretchToParentSize();
    }

    public void Dispose()
    {
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        _viewModel.Dispose();
    }

    private VisualElement CreateDefaultView() => new VisualElement
    {
        style =
        {
            backgroundColor = new StyleColor(new Color(0.1137255f, 0.1137255f, 0.1137255f)),
        }
    };

    /// <summary>
    /// Only Screen and Notification changes are acted on; any other property name is ignored.
    /// </summary>
    private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ApplicationViewModel.Screen))
        {
            ShowScreen(_viewModel.Screen);
        }

        if (e.PropertyName == nameof(ApplicationViewModel.Notification))
        {
            ShowNotification(_viewModel.Notification);
        }
    }

    private void ShowScreen(ApplicationScreen screen)
    {
        switch (screen)
        {
            case ApplicationScreen.MainMenu:
                // The returned Awaitable is not awaited but handed to LogExceptionsAndForget, so
                // ShowScreen returns before the switch happens.
                ShowMainMenu().LogExceptionsAndForget();
                break;
            case ApplicationScreen.LoadingCancellable:
                ShowLoading(true);

                break;
            case ApplicationScreen.LoadingUncancellable:
                ShowLoading(false);
                break;
            case ApplicationScreen.Session:
                ShowSession();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(screen), screen, null);
        }
    }

    private async Awaitable ShowMainMenu()
    {
        // Resolved on first use and reused afterwards.
        _mainMenuView ??= _serviceProvider.GetRequiredService<MainMenuView>();

        // Already showing, so no switch: repeated Screen notifications do not replay the
        // animation.
        if (_screenHost.CurrentViewItem == _mainMenuView)
        {
            return;
        }

        // NOTE: This is a workaround to allow the animation to play when switching between views after panels are enabled.
        if (_defaultView is not null && _screenHost.CurrentViewItem == _defaultView)
        {
            await Awaitable.EndOfFrameAsync();

            // Clearing the field on completion means this branch can run at most once.
            _screenHost.SwitchTo(_mainMenuView, ScreenView.SwitchMode.OpenNew, () => _defaultView = null);
        }
        else if (_loadingView is not null && _screenHost.CurrentViewItem == _loadingView)
        {
            // CloseCurrent inserts the menu behind and animates the loading view out; the field is
            // cleared because ScreenView has removed that view by then.
            _screenHost.SwitchTo(_mainMenuView, ScreenView.SwitchMode.CloseCurrent, () => _loadingView = null);
        }
        else if (_sessionView is not null && _screenHost.CurrentViewItem == _sessionView)
        {
            // From a session the menu is reached through the loading view: loading opens over the
            // session, then closes to uncover the menu.
            _screenHost.SwitchTo(_loadingView, ScreenView.SwitchMode.OpenNew, () => _sessionView = null);
            _screenHost.SwitchTo(_mainMenuView, ScreenView.SwitchMode.CloseCurrent,
                () => _loadingView = null);
        }
        else
        {
            _screenHost.SwitchTo(_mainMenuView);
        }
    }

    private void ShowLoading(bool cancellable)
    {
        _loadingView ??= _serviceProvider.GetRequiredService<LoadingView>();
        // Set before the early return so a change between cancellable and uncancellable loading
        // updates the view already on screen.
        _loadingView.Q<LoadingView>().ShowCancelButton = cancellable;

        if (_screenHost.CurrentViewItem == _loadingView)
        {
            return;
        }

        if (_sessionView is not null && _screenHost.CurrentViewItem == _sessionView)
        {
            // Loading opens on top of the session; when that finishes, the session reference is
            // dropped so a later session resolves a new view.
            _screenHost.SwitchTo(_loadingView, ScreenView.SwitchMode.OpenNew, () => _sessionView = null);
        }
        else
        {
            _screenHost.SwitchTo(_loadingView);
        }
    }

    private void ShowSession()
    {
        _sessionView ??= _serviceProvider.GetRequiredService<Session.SessionView>();
        if (_screenHost.CurrentViewItem == _sessionView)
        {
            return;
        }

        // FadeOutCurrent puts the session view behind and fades the current view out over 500 ms.
        _screenHost.SwitchTo(_sessionView, ScreenView.SwitchMode.FadeOutCurrent);
    }

    /// <summary>
    /// A non-null notification opens a modal alert; null dismisses the one showing, if any.
    /// </summary>
    private void ShowNotification(ApplicationViewModel.ApplicationStatusNotification notification)
    {
        if (notification != null)
        {
            // A new alert replaces any still showing, so only one is open and tracked.
            _notificationModal?.Dismiss();

            // Blocks interaction with the screens while the alert is open; the dismissed handler
            // turns it back on.
            _screenHost.SetEnabled(false);

            // Error notifications get the error style; every other type is shown as information.
            var alert = new AlertDialog()
            {
                title = notification.Title,
                description = notification.Message,
                variant = notification.Type == ApplicationViewModel.ApplicationStatusNotificationType.Error
                    ? AlertSemantic.Error
                    : AlertSemantic.Information,
            };

            alert.SetCancelAction(0, "Ok");
            // Stored so that the next notification, or a null one, can dismiss this modal.
            _notificationModal = Modal.Build(_screenHost, alert);
            _notificationModal.dismissed += (_, _) => _screenHost.SetEnabled(true);
            _notificationModal.Show();
        }
        else
        {
            _notificationModal?.Dismiss();
        }
    }
}
