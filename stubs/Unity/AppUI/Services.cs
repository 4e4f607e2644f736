// Stand-in for Unity.AppUI.MVVM dependency injection: service collection, provider and context matches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.AppUI.MVVM
{
    public enum ServiceLifetime { Singleton, Transient }

    public partial class ServiceDescriptor
    {
        public Type ServiceType { get; }
        public Type ImplementationType { get; }
        public object ImplementationInstance { get; internal set; }
        public ServiceLifetime Lifetime { get; }
        public ContextMatch Match { get; }

        public ServiceDescriptor(Type serviceType, Type implementationType, ServiceLifetime lifetime, ContextMatch match = null)
        {
            ServiceType = serviceType ?? throw new ArgumentNullException(nameof(serviceType));
            ImplementationType = implementationType ?? serviceType;
            Lifetime = lifetime;
            Match = match;
        }

        public ServiceDescriptor(Type serviceType, object instance, ContextMatch match = null)
            : this(serviceType, instance?.GetType() ?? serviceType, ServiceLifetime.Singleton, match)
        {
            ImplementationInstance = instance ?? throw new ArgumentNullException(nameof(instance));
        }
    }

    public partial class InjectionContext
    {
        public Type ServiceType { get; }
        public Type RequestingType { get; }
        public InjectionContext(Type serviceType, Type requestingType) { ServiceType = serviceType; RequestingType = requestingType; }
    }

    public partial class ContextMatch
    {
        readonly Func<InjectionContext, bool> _predicate;
        public ContextMatch(Func<InjectionContext, bool> predicate) => _predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        public bool Matches(InjectionContext context) => _predicate(context);
    }

    public interface IServiceCollection : IEnumerable<ServiceDescriptor>
    {
        void Add(ServiceDescriptor descriptor);
    }

    public partial class ServiceCollection : IServiceCollection
    {
        readonly List<ServiceDescriptor> _items = new List<ServiceDescriptor>();
        public void Add(ServiceDescriptor descriptor) { lock (_items) _items.Add(descriptor ?? throw new ArgumentNullException(nameof(descriptor))); }
        internal ServiceDescriptor[] Snapshot() { lock (_items) return _items.ToArray(); }
        public IEnumerator<ServiceDescriptor> GetEnumerator() => ((IEnumerable<ServiceDescriptor>)Snapshot()).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public ServiceProvider BuildServiceProvider() => new ServiceProvider(this);
    }

    public static partial class ServiceCollectionExtensions
    {
        public static IServiceCollection AddSingleton<T>(this IServiceCollection services) where T : class
            => services.AddSingleton(typeof(T), typeof(T));
        public static IServiceCollection AddSingleton<T>(this IServiceCollection services, T instance) where T : class
            => services.AddSingleton(typeof(T), (object)instance);
        public static IServiceCollection AddSingleton(this IServiceCollection services, Type serviceType)
            => services.AddSingleton(serviceType, serviceType);
        public static IServiceCollection AddSingleton(this IServiceCollection services, Type serviceType, Type implementationType)
        {
            services.Add(new ServiceDescriptor(serviceType, implementationType, ServiceLifetime.Singleton));
            return services;
        }
        public static IServiceCollection AddSingleton(this IServiceCollection services, Type serviceType, object instance)
        {
            services.Add(new ServiceDescriptor(serviceType, instance));
            return services;
        }
        public static IServiceCollection AddSingletonWhen(this IServiceCollection services, Type serviceType, object instance, ContextMatch match)
        {
            services.Add(new ServiceDescriptor(serviceType, instance, match ?? throw new ArgumentNullException(nameof(match))));
            return services;
        }
        public static IServiceCollection AddTransient<T>(this IServiceCollection services) where T : class
            => services.AddTransient(typeof(T), typeof(T));
        public static IServiceCollection AddTransient(this IServiceCollection services, Type serviceType, Type implementationType)
        {
            services.Add(new ServiceDescriptor(serviceType, implementationType, ServiceLifetime.Transient));
            return services;
        }
    }

    // The provider reads its collection live, so registrations added after it was built are seen.
    public partial class ServiceProvider : System.IServiceProvider, IDisposable
    {
        readonly ServiceCollection _services;
        readonly object _lock = new object();
        readonly List<Type> _constructing = new List<Type>();
        bool _disposed;

        public ServiceProvider(ServiceCollection services) => _services = services ?? throw new ArgumentNullException(nameof(services));

        public object GetService(Type serviceType) => Resolve(serviceType, null, out var found) && found != null ? found : null;
        public object GetRequiredService(Type serviceType)
        {
            if (Resolve(serviceType, null, out var found)) return found;
            throw new InvalidOperationException($"No service for type '{serviceType}' has been registered.");
        }
        public T GetRequiredService<T>() where T : class => (T)GetRequiredService(typeof(T));

        internal bool Resolve(Type serviceType, Type requestingType, out object result)
        {
            if (_disposed) throw new ObjectDisposedException(nameof(ServiceProvider));
            var all = _services.Snapshot();
            lock (_lock)
            {
                for (var i = all.Length - 1; i >= 0; i--)
                {
                    var d = all[i];
                    if (d.ServiceType != serviceType) continue;
                    if (d.Match != null && !d.Match.Matches(new InjectionContext(serviceType, requestingType))) continue;
                    result = Instantiate(d);
                    return true;
                }
            }
            result = null;
            return false;
        }

        object Instantiate(ServiceDescriptor d)
        {
            if (d.ImplementationInstance != null) return d.ImplementationInstance;
            var instance = Construct(d.ImplementationType);
            if (d.Lifetime == ServiceLifetime.Singleton) d.ImplementationInstance = instance;
            return instance;
        }

        object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface) throw new InvalidOperationException($"Cannot create an instance of '{type}': it is abstract.");
            if (_constructing.Contains(type))
                throw new InvalidOperationException($"Circular dependency while creating '{type}': {string.Join(" -> ", _constructing.Select(t => t.Name))} -> {type.Name}.");
            _constructing.Add(type);
            try
            {
                var ctors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).OrderByDescending(c => c.GetParameters().Length).ToArray();
                if (ctors.Length == 0) throw new InvalidOperationException($"'{type}' has no public constructor.");
                string missing = null;
                foreach (var ctor in ctors)
                {
                    var ps = ctor.GetParameters();
                    var args = new object[ps.Length];
                    var ok = true;
                    for (var i = 0; i < ps.Length && ok; i++)
                    {
                        if (Resolve(ps[i].ParameterType, type, out var arg)) args[i] = arg;
                        else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
                        else { ok = false; missing ??= ps[i].ParameterType.ToString(); }
                    }
                    if (!ok) continue;
                    object obj;
                    try { obj = ctor.Invoke(args); }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        throw;
                    }
                    return obj;
                }
                throw new InvalidOperationException($"Unable to resolve service for type '{missing}' while attempting to activate '{type}'.");
            }
            finally { _constructing.Remove(type); }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _constructing.Clear();
        }
    }

    public static partial class ServiceProviderExtensions
    {
        public static object GetRequiredService(this System.IServiceProvider provider, Type serviceType)
        {
            if (provider is ServiceProvider own) return own.GetRequiredService(serviceType);
            return provider.GetService(serviceType) ?? throw new InvalidOperationException($"No service for type '{serviceType}' has been registered.");
        }
        public static T GetRequiredService<T>(this System.IServiceProvider provider) where T : class => (T)provider.GetRequiredService(typeof(T));
    }
}
