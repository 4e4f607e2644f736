// Stand-in for Unity.AppUI.MVVM's app: App, AppBuilder and the MonoBehaviour that hosts an app in UI Toolkit.
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace Unity.AppUI.MVVM
{
    public partial class App : IDisposable
    {
        public static App current { get; internal set; }
        public ServiceProvider services { get; internal set; }
        public VisualElement rootVisualElement { get; set; }
        bool isDisposed;

        public virtual void InitializeComponent() { }

        internal static void ResetStatics() => current = null;

        public void Dispose()
        {
            if (isDisposed) return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;
            rootVisualElement?.RemoveFromHierarchy();
            services?.Dispose();
            if (current == this) current = null;
        }
    }

    public partial class AppBuilder
    {
        public IServiceCollection services { get; } = new ServiceCollection();

        internal TApp BuildApp<TApp>() where TApp : App
        {
            var collection = (ServiceCollection)services;
            var registered = false;
            foreach (var d in collection) registered |= d.ServiceType == typeof(TApp);
            if (!registered) collection.AddSingleton(typeof(TApp));
            var provider = collection.BuildServiceProvider();
            var app = provider.GetRequiredService<TApp>();
            app.services = provider;
            return app;
        }
    }

    public partial class UIToolkitAppBuilder<T> : MonoBehaviour where T : App
    {
        public T app { get; private set; }

        protected virtual void OnConfiguringApp(AppBuilder builder) { }

        protected virtual void Awake()
        {
            var builder = new AppBuilder();
            OnConfiguringApp(builder);
            var created = builder.BuildApp<T>();
            app = created;
            App.current = created;
            UnityEngine.Application.quitting += OnApplicationQuitting;
            created.InitializeComponent();
            if (created.rootVisualElement != null) UIRuntime.Root.Add(created.rootVisualElement);
        }

        void OnApplicationQuitting() => ShutdownApp();

        protected virtual void OnDestroy() => ShutdownApp();

        void ShutdownApp()
        {
            UnityEngine.Application.quitting -= OnApplicationQuitting;
            var running = app;
            if (running == null) return;
            app = null;
            running.Dispose();
            if (App.current == running) App.current = null;
        }
    }
}
