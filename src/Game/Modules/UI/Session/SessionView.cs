/*
 * Session screen that stacks the gameplay view and the session menu and keeps the menu in step
 * with the view model. Each IsSessionMenuOpen notification is compared with the last value
 * applied, and only a real change opens or closes the menu. The change also moves focus to
 * whichever view should take input. Dispose passes on to the view model.
 */
using System;
using System.ComponentModel;
using Game.Modules.UI.Common;
using Game.Modules.UI.Session.Gameplay;
using Game.Modules.UI.Session.SessionMenu;
using UnityEngine.UIElements;

namespace Game.Modules.UI.Session
{
    public class SessionView : UxmlTemplateView, IDisposable
    {
        readonly SessionViewModel _viewModel;
        readonly SessionMenuView _sessionMenuView;
        readonly GameplayView _gameplayView;
        /// <summary>
        /// The last applied menu state; false matches the Close call in the constructor.
        /// </summary>
        bool _isSessionMenuOpen;

        public SessionView(SessionViewModel viewModel, SessionMenuView sessionMenuView, GameplayView gameplayView, UITemplates templates)
            : base(templates.Session)
        {
            _viewModel = viewModel;
            _gameplayView = gameplayView;
            _sessionMenuView = sessionMenuView;

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;

            Add(_gameplayView);

            // Closing before the menu has a parent makes Close set display None at once instead of
            // waiting for a transition.
            _sessionMenuView.Close();
            Add(_sessionMenuView);
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model raises this for every state change, so only a changed value acts.
            if (e.PropertyName == nameof(SessionViewModel.IsSessionMenuOpen) && _viewModel.IsSessionMenuOpen != _isSessionMenuOpen)
            {
                _isSessionMenuOpen = _viewModel.IsSessionMenuOpen;
                if (_isSessionMenuOpen)
                {
                    _sessionMenuView.Open();
                    // Focus lets the menu receive the cancel navigation that closes it.
                    _sessionMenuView.Focus();
                }
                else
                {
                    _sessionMenuView.Close();
                    // Input returns to the gameplay view.
                    _gameplayView.Focus();
                }
            }
        }

        public void Dispose()
        {
            // Disposing the view model detaches it from the state provider.
            _viewModel?.Dispose();
        }
    }
}
