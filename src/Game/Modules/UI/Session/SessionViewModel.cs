/*
 * Exposes whether the session menu is open, read live from the application state provider. Every
 * provider Changed event raises PropertyChanged for that property, whether or not its value
 * changed. Dispose unsubscribes from the provider.
 */
using System;
using Game.Modules.Application;
using Game.Modules.Core.State;
using Unity.AppUI.MVVM;

namespace Game.Modules.UI.Session
{
    public class SessionViewModel : ObservableObject, IDisposable
    {
        readonly IStateProvider<ApplicationState> _applicationStateProvider;

        /// <summary>
        /// No cached copy; each read goes to the provider's current state.
        /// </summary>
        public bool IsSessionMenuOpen => _applicationStateProvider.Current.IsSessionMenuOpen;

        public SessionViewModel(IStateProvider<ApplicationState> applicationStateProvider)
        {
            _applicationStateProvider = applicationStateProvider;
            _applicationStateProvider.Changed += OnApplicationStateChanged;
        }

        void OnApplicationStateChanged(ApplicationState applicationState)
        {
            // Raised for every state change, so listeners must compare values themselves.
            OnPropertyChanged(nameof(IsSessionMenuOpen));
        }

        public void Dispose()
        {
            _applicationStateProvider.Changed -= OnApplicationStateChanged;
        }
    }
}
