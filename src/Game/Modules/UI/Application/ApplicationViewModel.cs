/*
 * Exposes application state to ApplicationView as two bindable properties: the screen to show and
 * an optional notification. Each state change raises a Screen change and rebuilds Notification
 * from the state's failure, disconnect reason or remote-close flag.
 */
using System;
using Game.Modules.Application;
using Game.Modules.Core.State;
using Unity.AppUI.MVVM;
using Unity.Properties;

namespace Game.Modules.UI.Application;

public class ApplicationViewModel : ObservableObject, IDisposable
{
    private readonly IStateProvider<ApplicationState> _applicationStateProvider;

    private ApplicationStatusNotification _notification;

    /// <summary>
    /// Derived from the current status on each read: for example, StartingSession gives
    /// LoadingCancellable, while Initializing and StoppingSession both give LoadingUncancellable.
    /// Any status not listed throws.
    /// </summary>
    public ApplicationScreen Screen => _applicationStateProvider.Current.Status switch
    {
        ApplicationStatus.Initializing => ApplicationScreen.LoadingUncancellable,
        ApplicationStatus.Idle => ApplicationScreen.MainMenu,
        ApplicationStatus.StartingSession => ApplicationScreen.LoadingCancellable,
        ApplicationStatus.InSession => ApplicationScreen.Session,
        ApplicationStatus.StoppingSession => ApplicationScreen.LoadingUncancellable,
        _ => throw new InvalidOperationException(),
    };

 
    public enum ApplicationStatusNotificationType
    {
        Information,
        Error,
    }

    public record ApplicationStatusNotification(
        ApplicationStatusNotificationType Type,
        string Title,
        string Message
    );

    public ApplicationViewModel(IStateProvider<ApplicationState> applicationStateProvider)
    {
        _applicationStateProvider = applicationStateProvider;
        _applicationStateProvider.Changed += OnApplicationStateChanged;
    }

    private void OnApplicationStateChanged(ApplicationState state)
    {
        // Raised on every state change even if the screen stays the same; the view skips switching
        // to a view that is already showing.
        OnPropertyChanged(nameof(Screen));

        // Priority order: failure, then disconnect reason, then remote close. A state with none of
        // these clears the notification.
        if (state.Failure != null)
        {
            // With an exception, for example message M and exception message E, the text becomes
            // M, a line pointing to the logs, a blank line and then E; without one it is just M.
            var exceptionRaw = state.Failure.Exception != null ? $"\nPlease see the logs for more details.\n\n{state.Failure.Exception?.Message}" : "";
            Notification = new ApplicationStatusNotification(ApplicationStatusNotificationType.Error,
                $"{state.Failure.Category} failure",
                $"{state.Failure.Message}{exceptionRaw}");
        }
        else if (state.DisconnectReason.HasValue)
        {
            Notification = new ApplicationStatusNotification(ApplicationStatusNotificationType.Information,
                $"Session closed",
                $"You have been disconnected form the session: {state.DisconnectReason}");
        }
        else if (state.WasRemoteSessionClosed)
        {
            Notification = new ApplicationStatusNotification(ApplicationStatusNotificationType.Information,
                "Session closed",
                "The session has been closed by the host.");
        }
        else
        {
            Notification = null;
        }
    }

    public void Dispose()
    {
        _applicationStateProvider.Changed -= OnApplicationStateChanged;
    }

    /// <summary>
    /// CreateProperty exposes it to Unity.Properties-based data binding; the setter goes through
    /// SetProperty to raise the change.
    /// </summary>
    [CreateProperty]
    public ApplicationStatusNotification Notification
    {
        get => _notification;
        set => SetProperty(ref _notification, value, nameof(Notification));
    }
}
