/*
 * Runs the application's session lifecycle as a small state machine kept in a StateStore. The
 * start, cancel and stop calls and the session-service events each check the current status, then
 * replace the state record with a new status, failure or disconnect detail. State changes reach
 * OnApplicationStateChanged through the store's Changed event, which sets the input mode from the
 * new status. One cancellation source links a pending host or join to CancelSessionStartup. The
 * constructor subscribes to store, input and session events and Dispose removes those
 * subscriptions.
 */
using System;
using System.Threading;
using Game.Modules.Core.ErrorHandling;
using Game.Modules.Core.State;
using Game.Modules.Input;
using Game.Modules.Session;
using Unity.Entities;
using Unity.NetCode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Modules.Application
{
    public class ApplicationController : IDisposable
    {
        public ApplicationController(
            StateStore<ApplicationState> applicationStateStore,
            InputService inputService,
            SessionService sessionService
        )
        {
            _applicationStateStore = applicationStateStore;
            _inputService = inputService;
            _sessionService = sessionService;

            _applicationStateStore.Changed += OnApplicationStateChanged;

            _inputService.Menu.performed += OpenSessionMenu;

            _sessionService.Disconnected += OnDisconnectedFromSession;
            _sessionService.RemoteSessionClosed += OnRemoteSessionClosed;

            // Applies the input mode for the state already in the store, so input matches it right
            // away instead of only after the next change event.
            OnApplicationStateChanged(_applicationStateStore.Current);
        }

        public void Initialize()
        {
            // Tears down every existing ECS world before the application is declared idle, so no
            // world from an earlier run remains.
            World.DisposeAllWorlds();

            // Failure is cleared explicitly, and the Idle status switches input to UI mode.
            _applicationStateStore.Current = new ApplicationState
            {
                Status = ApplicationStatus.Idle,
                Failure = null
            };
        }

        public async Awaitable StartHostSession(ushort port)
        {
            // A startup may begin only from Idle, so only one runs at a time; a call made while
            // starting, in session or stopping is logged and ignored.
            if (_applicationStateStore.Current.Status != ApplicationStatus.Idle)
            {
                Debug.LogError("Cannot start session when application is not idle.");
                return;
            }

            // A fresh record instead of a `with` copy, so Failure, DisconnectReason,
            // WasRemoteSessionClosed and IsSessionMenuOpen from the previous session are not
            // carried into this attempt.
            _applicationStateStore.Current = new ApplicationState
            {
                Status = ApplicationStatus.StartingSession
            };

            // The previous attempt's source is disposed before it is replaced;
            // CancelSessionStartup cancels whichever source is current.
            _startupSessionCancellation?.Dispose();
            _startupSessionCancellation = new CancellationTokenSource();

            try
            {
                await _sessionService.HostAsync(port, _startupSessionCancellation.Token);
                // Uses `with` so only the status changes; InSession with the menu closed switches
                // input to Gameplay.
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.InSession
                };
            }
            catch (OperationCanceledException)
            {
                // Cancellation through CancelSessionStartup returns to Idle without recording a
                // failure.
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle,
                };
            }
            catch (Exception exception)
            {
                // Any other error returns to Idle and stores the exception in the state as a
                // Session-category failure.
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle,
                    Failure = new ApplicationFailureInfo
                    {
                        Category = ApplicationFailureCategory.Session,
                        Message = "Failed to host session.",
                        Exception = exception
                    }
                };
            }
        }

        /// <summary>
        /// Mirrors StartHostSession step for step but joins the given address instead of hosting;
        /// the same status guard, cancellation source and failure handling apply.
        /// </summary>
        public async Awaitable StartClientSession(string address)
        {
            if (_applicationStateStore.Current.Status != ApplicationStatus.Idle)
            {
                Debug.LogError("Cannot start session when application is not idle.");
                return;
            }

            _applicationStateStore.Current = new ApplicationState
            {
                Status = ApplicationStatus.StartingSession
            };

            _startupSessionCancellation?.Dispose();
            _startupSessionCancellation = new CancellationTokenSource();

            try
            {
                await _sessionService.JoinAsync(address, _startupSessionCancellation.Token);
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.InSession
                };
            }
            catch (OperationCanceledException)
            {
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle,
                };
            }
            catch (Exception exception)
            {
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle,
                    Failure = new ApplicationFailureInfo
                    {
                        Category = ApplicationFailureCategory.Session,
                        Message = "Failed to join session.",
                        Exception = exception
                    }
                };
            }
        }

        /// <summary>
        /// Cancelling only signals the token; the awaiting start method resets the status once
        /// HostAsync or JoinAsync throws OperationCanceledException.
        /// </summary>
        public void CancelSessionStartup()
        {
            // InSession means the startup finished before the cancel arrived, so this is reported
            // as information rather than as an error.
            if (_applicationStateStore.Current.Status == ApplicationStatus.InSession)
            {
                Debug.Log("The session startup cannot be cancelled as it already completed.");
                return;
            }

            if (_applicationStateStore.Current.Status != ApplicationStatus.StartingSession)
            {
                Debug.LogError("There is no session startup to cancel.");
                return;
            }

            _startupSessionCancellation?.Cancel();
        }

        public async Awaitable StopSession()
        {
            // Stopping is allowed only from InSession; StoppingSession sets input to None while
            // the service shuts down.
            if (_applicationStateStore.Current.Status != ApplicationStatus.InSession)
            {
                Debug.LogError("There is no session to stop.");
                return;
            }

            _applicationStateStore.Current = _applicationStateStore.Current with
            {
                Status = ApplicationStatus.StoppingSession
            };

            try
            {
                await _sessionService.StopAsync();

                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle
                };
            }
            catch (Exception exception)
            {
                // StopAsync is given no token, so any exception, cancellation included, ends in
                // Idle with a Session failure recorded.
                _applicationStateStore.Current = _applicationStateStore.Current with
                {
                    Status = ApplicationStatus.Idle,
                    Failure = new ApplicationFailureInfo
                    {
                        Category = ApplicationFailureCategory.Session,
                        Message = "Failed to stop session.",
                        Exception = exception
                    }
                };
            }
        }

        /// <summary>
        /// Acts only while InSession, so a disconnect during startup or stopping is just logged as
        /// a warning.
        /// </summary>
        private void OnDisconnectedFromSession(NetworkStreamDisconnectReason reason)
        {
            if (_applicationStateStore.Current.Status != ApplicationStatus.InSession)
            {
                Debug.LogWarning("Disconnected from session, while the application was not in session."
                                 + " This is unexpected.");
                return;
            }

            // Stores the reason next to the Idle status, so observers can tell an unplanned
            // disconnect from a requested stop.
            _applicationStateStore.Current = _applicationStateStore.Current with
            {
                Status = ApplicationStatus.Idle,
                DisconnectReason = reason
            };
        }

        private void OnRemoteSessionClosed()
        {
            if (_applicationStateStore.Current.Status != ApplicationStatus.InSession)
            {
                Debug.LogWarning("Remote session closed, while the application was not in session."
                                 + " This is unexpected.");
                return;
            }

            // The flag marks that the other side ended the session; StopSession never sets it.
            _applicationStateStore.Current = _applicationStateStore.Current with
            {
                Status = ApplicationStatus.Idle,
                WasRemoteSessionClosed = true
            };
        }

        /// <summary>
        /// Maps status to input mode: InSession gives UI when IsSessionMenuOpen is true and
        /// Gameplay when it is false; Initializing and StoppingSession disable input.
        /// </summary>
        private void OnApplicationStateChanged(ApplicationState applicationState)
        {
            try
            {
                _inputService.Mode = applicationState.Status switch
                {
                    ApplicationStatus.Initializing => InputService.InputMode.None,
                    ApplicationStatus.Idle => InputService.InputMode.UI,
                    ApplicationStatus.StartingSession => InputService.InputMode.UI,
                    ApplicationStatus.InSession => applicationState.IsSessionMenuOpen
                        ? InputService.InputMode.UI
                        : InputService.InputMode.Gameplay,
                    ApplicationStatus.StoppingSession => InputService.InputMode.None,
                    _ => throw new ArgumentOutOfRangeException(
                        "Invalid application status: " + applicationState.Status
                    )
                };
            }
            catch (Exception exception)
            {
                // Any error, such as a status the switch does not list, is logged, passed to
                // FatalErrorHandler and rethrown.
                Debug.LogError("An error happened during input mode management.");
                FatalErrorHandler.Handle(exception);
                throw;
            }
        }

        /// <summary>
        /// Bound to the Menu input action, which is why it takes a callback context and ignores it;
        /// setting the flag moves input to UI through OnApplicationStateChanged.
        /// </summary>
        public void OpenSessionMenu(InputAction.CallbackContext _)
        {
            if (_applicationStateStore.Current.Status != ApplicationStatus.InSession)
            {
                Debug.LogError("Session menu can only be opened when in session.");
                return;
            }

            _applicationStateStore.Current = _applicationStateStore.Current with { IsSessionMenuOpen = true };
        }

        /// <summary>
        /// Clearing the flag while InSession returns input to Gameplay mode.
        /// </summary>
        public void CloseSessionMenu()
        {
            if (_applicationStateStore.Current.Status != ApplicationStatus.InSession)
            {
                Debug.LogError("Session menu can only be closed when in session.");
                return;
            }

            _applicationStateStore.Current = _applicationStateStore.Current with { IsSessionMenuOpen = false };
        }

        /// <summary>
        /// Removes the handlers the constructor added and disposes the latest startup source; it
        /// does not stop a running session.
        /// </summary>
        public void Dispose()
        {
            _applicationStateStore.Changed -= OnApplicationStateChanged;

            _inputService.Menu.performed -= OpenSessionMenu;

            _sessionService.Disconnected -= OnDisconnectedFromSession;
            _sessionService.RemoteSessionClosed -= OnRemoteSessionClosed;

            _startupSessionCancellation?.Dispose();
        }

        private readonly StateStore<ApplicationState> _applicationStateStore;
        private readonly InputService _inputService;
        private readonly SessionService _sessionService;

        /// <summary>
        /// Null until the first start, then replaced on each attempt and kept after it completes,
        /// so CancelSessionStartup and Dispose see the latest one.
        /// </summary>
        private CancellationTokenSource _startupSessionCancellation;
    }
}
