/*
 * Registers the services, views and view models that GameApp resolves. The shared state store and
 * input service are created once. All consumers reach them through read-side interfaces, while the
 * concrete types are registered with a match that admits only the named requesters. Views and view
 * models are transient, so each resolution builds a new instance.
 */
using Unity.AppUI.MVVM;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using Game.Modules.Core.State;
using Game.Modules.Input;
using Game.Modules.Session;
using Game.Modules.UI;
using Game.Modules.UI.Application;
using Game.Modules.UI.Loading;
using Game.Modules.UI.MainMenu;
using Game.Modules.UI.Session;
using Game.Modules.UI.Session.SessionMenu;
using Game.Modules.UI.Session.Gameplay;
using Game.Modules.UI.Session.Gameplay.HUD;

namespace Game.Modules.Application
{
    [RequireComponent(typeof(EventSystem))]
    public class GameAppBuilder : UIToolkitAppBuilder<GameApp>
    {
        public SessionServiceConfiguration sessionServiceConfiguration;
        public UITemplates uiTemplates;

        protected override void OnConfiguringApp(AppBuilder builder)
        {
            // Services
            builder.services.AddSingleton<IServiceCollection>(builder.services);
            builder.services.AddSingleton(sessionServiceConfiguration);
            builder.services.AddSingleton(uiTemplates);

            // The store starts from an ApplicationState with every property at its default value.
            // This same instance backs both registrations below.
            var applicationStateStore = new StateStore<ApplicationState>(new ApplicationState());

            builder.services.AddSingleton<IStateProvider<ApplicationState>>(applicationStateStore);

            // Only ApplicationController receives the concrete store. Other consumers see it only
            // as IStateProvider<ApplicationState>.
            builder.services.AddSingletonWhen(typeof(StateStore<ApplicationState>), applicationStateStore,
                AllowFor<ApplicationController>());

            builder.services.AddSingleton<ApplicationController>();

            // Both components are taken from this GameObject. RequireComponent guarantees that the
            // EventSystem is present.
            var inputService = new InputService(GetComponent<EventSystem>(), GetComponent<InputSystemUIInputModule>());

            builder.services.AddSingleton<IInputProvider>(inputService);

            // ApplicationController and GameApp, which disposes it, are the only requesters
            // matched for the concrete InputService.
            builder.services.AddSingletonWhen(typeof(InputService), inputService,
                AllowFor<ApplicationController, GameApp>());

            builder.services.AddSingleton<SessionService>();

            // Presenters
            builder.services.AddTransient<ApplicationViewModel>();
            builder.services.AddTransient<ApplicationView>();

            builder.services.AddTransient<MainMenuViewModel>();
            builder.services.AddTransient<MainMenuView>();

            builder.services.AddTransient<SessionViewModel>();
            builder.services.AddTransient<SessionView>();

            builder.services.AddTransient<SessionMenuViewModel>();
            builder.services.AddTransient<SessionMenuView>();

            builder.services.AddTransient<LoadingViewModel>();
            builder.services.AddTransient<LoadingView>();

            builder.services.AddTransient<GameplayView>();
            builder.services.AddTransient<GameplayVIewModel>();
            builder.services.AddTransient<HUDView>();
            builder.services.AddTransient<HUDViewModel>();
        }

        static ContextMatch AllowFor<T>() => AllowFor(new[] { typeof(T) });
        static ContextMatch AllowFor<T1, T2>() => AllowFor(new[] { typeof(T1), typeof(T2) });

        /// <summary>
        /// The match succeeds when the requesting type is null or is one of the listed types. Any
        /// other requester triggers an error log and a false result.
        /// </summary>
        static ContextMatch AllowFor(params System.Type[] types)
        {
            return new ContextMatch(ctx =>
            {
                var found = ctx.RequestingType == null || System.Linq.Enumerable.Any(types,
                    type => ctx.RequestingType == type);

                if (!found)
                    Debug.LogError($"Dependency injection of {ctx.ServiceType} is requested into {ctx.RequestingType}, which is unsupported.");

                return found;
            });
        }
    }
}
