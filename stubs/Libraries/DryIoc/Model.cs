// Stand-in for DryIoc (the IoC container, v4 API): the rules, reuses, setups, factories and
// interfaces that the app's container code names. The container itself is in Container.cs, the
// Register*/Resolve* extension methods in Registrator.cs and Resolver.cs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace DryIoc
{
    /// <summary>What a registration does when the service (and key) is registered already.</summary>
    public enum IfAlreadyRegistered
    {
        /// <summary>Adds a further default registration; a duplicate key throws.</summary>
        AppendNotKeyed,
        Throw,
        Keep,
        Replace,
        /// <summary>Adds the registration unless one with the same implementation type exists.</summary>
        AppendNewImplementation,
    }

    public enum IfUnresolved
    {
        Throw,
        /// <summary>Returns null only when nothing is registered for the service.</summary>
        ReturnDefaultIfNotRegistered,
    }

    /// <summary>Thrown for registration and resolution failures.</summary>
    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public interface IReuse { }

    public sealed class TransientReuse : IReuse
    {
        public override string ToString() => "TransientReuse";
    }

    public sealed class SingletonReuse : IReuse
    {
        public override string ToString() => "SingletonReuse";
    }

    public static class Reuse
    {
        /// <summary>A new instance for every resolution (the default).</summary>
        public static readonly IReuse Transient = new TransientReuse();
        /// <summary>One instance per container, made on first resolution.</summary>
        public static readonly IReuse Singleton = new SingletonReuse();
    }

    /// <summary>Picks the constructor a reflection factory uses.</summary>
    public delegate FactoryMethod FactoryMethodSelector(Request request);

    public sealed class FactoryMethod
    {
        public MemberInfo ConstructorOrMethodOrMember { get; }

        private FactoryMethod(MemberInfo member) => ConstructorOrMethodOrMember = member;

        public static FactoryMethod Of(ConstructorInfo ctor) => new FactoryMethod(ctor ?? throw new ArgumentNullException(nameof(ctor)));

        /// <summary>The only public constructor, else the one with the most parameters that can all
        /// be resolved (or passed as arguments, or left at their default values).</summary>
        public static readonly FactoryMethodSelector ConstructorWithResolvableArguments = request =>
        {
            var ctor = request.Owner.SelectConstructorWithResolvableArguments(request.ImplementationType, request.ArgTypes, request.Checking);
            return ctor == null ? null : Of(ctor);
        };
    }

    /// <summary>What a factory method selector is asked about.</summary>
    public sealed class Request
    {
        internal Request(Container owner, Type serviceType, Type implementationType, Type[] argTypes, HashSet<Factory> checking)
        {
            Owner = owner;
            ServiceType = serviceType;
            ImplementationType = implementationType;
            ArgTypes = argTypes;
            Checking = checking;
        }

        internal Container Owner { get; }
        internal Type[] ArgTypes { get; }
        internal HashSet<Factory> Checking { get; }
        public IContainer Container => Owner;
        public Type ServiceType { get; }
        public Type ImplementationType { get; }
    }

    /// <summary>How a registration is made: here, which constructor is used.</summary>
    public sealed class Made
    {
        public static readonly Made Default = new Made(null);

        public FactoryMethodSelector FactoryMethod { get; }

        private Made(FactoryMethodSelector factoryMethod) => FactoryMethod = factoryMethod;

        public static Made Of(FactoryMethodSelector factoryMethod = null) =>
            factoryMethod == null ? Default : new Made(factoryMethod);
    }

    public sealed class Setup
    {
        public static readonly Setup Default = new Setup(false);

        /// <summary>Allows a disposable transient even when the rules forbid registering one.</summary>
        public bool AllowDisposableTransient { get; }

        private Setup(bool allowDisposableTransient) => AllowDisposableTransient = allowDisposableTransient;

        /// <summary>asResolutionCall is accepted and ignored: a service is always resolved by its own call here.</summary>
        public static Setup With(bool asResolutionCall = false, bool allowDisposableTransient = false) =>
            allowDisposableTransient ? new Setup(true) : Default;
    }

    /// <summary>Container-wide rules; each With* returns a changed copy, except
    /// WithoutFastExpressionCompiler and WithUseInterpretation, which are accepted and change
    /// nothing: this container neither compiles nor interprets expressions, it calls constructors
    /// through reflection either way.</summary>
    public sealed class Rules
    {
        public static readonly Rules Default = new Rules();

        public FactoryMethodSelector FactoryMethod { get; private set; }
        public bool FuncAndLazyWithoutRegistration { get; private set; }
        public IfAlreadyRegistered DefaultIfAlreadyRegistered { get; private set; } = IfAlreadyRegistered.AppendNotKeyed;
        public bool ThrowOnRegisteringDisposableTransient { get; private set; } = true;
        public bool CaptureContainerDisposeStackTrace { get; private set; }

        private Rules Copy(Action<Rules> change)
        {
            var copy = (Rules)MemberwiseClone();
            change(copy);
            return copy;
        }

        public Rules With(FactoryMethodSelector factoryMethod = null) => Copy(r => r.FactoryMethod = factoryMethod ?? r.FactoryMethod);
        public Rules WithFuncAndLazyWithoutRegistration() => Copy(r => r.FuncAndLazyWithoutRegistration = true);
        public Rules WithDefaultIfAlreadyRegistered(IfAlreadyRegistered rule) => Copy(r => r.DefaultIfAlreadyRegistered = rule);
        public Rules WithoutThrowOnRegisteringDisposableTransient() => Copy(r => r.ThrowOnRegisteringDisposableTransient = false);
        public Rules WithCaptureContainerDisposeStackTrace() => Copy(r => r.CaptureContainerDisposeStackTrace = true);
        public Rules WithoutFastExpressionCompiler() => this;
        public Rules WithUseInterpretation() => this;
    }

    /// <summary>Makes a service: by constructor, by delegate, or a given instance.</summary>
    public abstract class Factory
    {
        private static int _lastRegistrationOrder;

        internal Factory(IReuse reuse, Setup setup)
        {
            RegistrationOrder = Interlocked.Increment(ref _lastRegistrationOrder);
            Reuse = reuse ?? DryIoc.Reuse.Transient;
            Setup = setup ?? Setup.Default;
        }

        /// <summary>Later registrations have higher numbers.</summary>
        public int RegistrationOrder { get; }
        public IReuse Reuse { get; }
        public Setup Setup { get; }
        public virtual Type ImplementationType => null;

        internal abstract object Create(Container container, Type serviceType, Container.Args args);
    }

    public sealed class ReflectionFactory : Factory
    {
        private readonly Type _implementationType;

        public ReflectionFactory(Type implementationType, IReuse reuse = null, Made made = null, Setup setup = null)
            : base(reuse, setup)
        {
            _implementationType = implementationType ?? throw new ArgumentNullException(nameof(implementationType));
            Made = made ?? Made.Default;
        }

        public override Type ImplementationType => _implementationType;
        public Made Made { get; }

        internal override object Create(Container container, Type serviceType, Container.Args args) =>
            container.Construct(this, serviceType, args);
    }

    public sealed class DelegateFactory : Factory
    {
        private readonly Func<IResolverContext, object> _factoryDelegate;

        public DelegateFactory(Func<IResolverContext, object> factoryDelegate, IReuse reuse = null, Setup setup = null)
            : base(reuse, setup) =>
            _factoryDelegate = factoryDelegate ?? throw new ArgumentNullException(nameof(factoryDelegate));

        internal override object Create(Container container, Type serviceType, Container.Args args) => _factoryDelegate(container);
    }

    /// <summary>Hands out an instance registered by RegisterInstance; the container does not own it.</summary>
    internal sealed class InstanceFactory : Factory
    {
        private readonly object _instance;

        public InstanceFactory(object instance, Setup setup) : base(DryIoc.Reuse.Transient, setup) => _instance = instance;

        public override Type ImplementationType => _instance?.GetType();

        internal override object Create(Container container, Type serviceType, Container.Args args) => _instance;
    }

    /// <summary>One registration as GetServiceRegistrations reports it.</summary>
    public struct ServiceRegistrationInfo
    {
        public Factory Factory;
        public Type ServiceType;
        public object OptionalServiceKey;

        public ServiceRegistrationInfo(Factory factory, Type serviceType, object optionalServiceKey)
        {
            Factory = factory;
            ServiceType = serviceType;
            OptionalServiceKey = optionalServiceKey;
        }

        public Type ImplementationType => Factory?.ImplementationType;
        public int FactoryRegistrationOrder => Factory?.RegistrationOrder ?? 0;

        public override string ToString() =>
            $"{ServiceType}{(OptionalServiceKey == null ? "" : $" with key {OptionalServiceKey}")} -> {ImplementationType?.ToString() ?? "delegate"}";
    }

    public interface IResolver : IServiceProvider
    {
        object Resolve(Type serviceType, IfUnresolved ifUnresolved);
        object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, object[] args);
    }

    public interface IResolverContext : IResolver, IDisposable
    {
    }

    public interface IRegistrator
    {
        void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered, bool isStaticallyChecked);
        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();
    }

    public interface IContainer : IRegistrator, IResolverContext
    {
        Rules Rules { get; }
    }
}
