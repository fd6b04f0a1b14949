// Stand-in for Prism.Core's container abstraction (Prism.Ioc) and Prism.DryIoc.Forms' DryIoc
// adapter (Prism.DryIoc): the members the app calls. DryIocContainerExtension passes every call
// to the DryIoc container it wraps.
using System;
using DryIoc;

namespace Prism.Ioc
{
    /// <summary>Resolves services; "name" is the service key a registration was made under.</summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        /// <summary>Called once the application has made its registrations.</summary>
        void FinalizeExtension();
    }

    public interface IContainerExtension<out TContainer> : IContainerExtension
    {
        TContainer Instance { get; }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    /// <summary>
    /// Holds the application's container. The factory is only called when Current is first read
    /// (and again after ResetContainer).
    /// </summary>
    public static class ContainerLocator
    {
        static Func<IContainerExtension> _factory;
        static IContainerExtension _current;

        public static IContainerExtension Current
        {
            get
            {
                if (_current == null && _factory != null)
                {
                    // Not a Lazy: a factory that reads Current while it runs gets a second call
                    // instead of an exception.
                    _current = _factory();
                }
                return _current;
            }
        }

        public static void SetContainerExtension(Func<IContainerExtension> factory) => _factory = factory;

        public static void ResetContainer()
        {
            _current = null;
            _factory = null;
        }
    }
}

namespace Prism.DryIoc
{
    using Prism.Ioc;

    public class DryIocContainerExtension : IContainerExtension<IContainer>
    {
        /// <summary>
        /// Registers itself in the container as IContainerExtension and IContainerProvider, so
        /// services (the navigation and dialog services) can take either in their constructors.
        /// </summary>
        public DryIocContainerExtension(IContainer container)
        {
            Instance = container ?? throw new ArgumentNullException(nameof(container));
            Instance.RegisterInstance(typeof(IContainerExtension), this, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            Instance.RegisterInstance(typeof(IContainerProvider), this, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
        }

        public IContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type, IfUnresolved.Throw);

        public object Resolve(Type type, string name) => Instance.Resolve(type, serviceKey: name);

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            return this;
        }

        public void FinalizeExtension()
        {
        }
    }

    /// <summary>
    /// Static access to the application's container (ContainerLocator.Current), for code that
    /// cannot take constructor injection.
    /// </summary>
    public static class PrismContainerExtension
    {
        public static IContainerExtension Current => ContainerLocator.Current;

        public static T Resolve<T>() =>
            (Current ?? throw new InvalidOperationException("No Prism container has been created yet")).Resolve<T>();
    }
}
