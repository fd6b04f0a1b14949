// Stand-in for DryIoc (the IoC container, v4 API): the container. It keeps registrations by
// service type and key, makes services by constructor injection on resolution (never at
// registration), keeps one instance per singleton factory, closes open-generic registrations,
// gives Lazy<T>, Func<..., T> and IEnumerable<T> of registered services, resolves IContainer /
// IResolver / IResolverContext / IRegistrator to itself, and disposes the singletons it made.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DryIoc
{
    /// <summary>
    /// Registrations are validated, then stored per service type under one lock: keyed ones by
    /// their key, and default ones according to the IfAlreadyRegistered mode. Resolution tries a
    /// registered factory first, closing an open-generic one and caching the closed factory. If
    /// there is none, it answers the container's own interfaces with itself, then builds
    /// IEnumerable, Lazy and Func wrappers. Make keeps one singleton per factory behind a double
    /// check and records the disposable ones. MakeOnPath keeps a per-thread chain of factories in
    /// progress, so it can reject cycles and name the chain in errors. Dispose clears all state
    /// under the lock, then disposes outside it, gathering failures into one AggregateException.
    /// </summary>
    public class Container : IContainer
    {
        private sealed class Registration
        {
            public Registration(object key, Factory factory) { Key = key; Factory = factory; }
            public object Key { get; }
            public Factory Factory { get; }
        }

        /// <summary>Arguments for the service's constructor (from Resolve(..., args) or a Func's
        /// parameters), each with the type it is matched by.</summary>
        internal sealed class Args
        {
            public Args(object[] values, Type[] types) { Values = values; Types = types; }
            public object[] Values { get; }
            public Type[] Types { get; }

            public static Args Of(object[] values) =>
                values == null || values.Length == 0 ? null : new Args(values, values.Select(v => v?.GetType()).ToArray());

            public static Type[] TypesOf(Args args) => args?.Types ?? NoTypes;
        }

        private static readonly Type[] NoTypes = new Type[0];
        private static readonly HashSet<Type> FuncTypes = new HashSet<Type>
        {
            typeof(Func<>), typeof(Func<,>), typeof(Func<,,>), typeof(Func<,,,>), typeof(Func<,,,,>),
            typeof(Func<,,,,,>), typeof(Func<,,,,,,>), typeof(Func<,,,,,,,>),
        };
        private static readonly HashSet<Type> SelfTypes = new HashSet<Type>
        {
            typeof(IContainer), typeof(IResolver), typeof(IResolverContext), typeof(IRegistrator),
        };
        private static readonly ConcurrentDictionary<Type, Func<Func<object[], object>, Delegate>> FuncMakers = new();
        private static readonly MethodInfo LazyOfMethod = typeof(Container).GetMethod(nameof(LazyOf), BindingFlags.NonPublic | BindingFlags.Static);

        // Factories being made on this thread, innermost last: finds recursive dependencies and
        // names the path in errors.
        [ThreadStatic] private static List<(Factory Factory, Type ServiceType)> _path;

        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Registration>> _registry = new Dictionary<Type, List<Registration>>();
        private readonly Dictionary<(Factory, Type), ReflectionFactory> _closedGenerics = new Dictionary<(Factory, Type), ReflectionFactory>();
        private readonly ConcurrentDictionary<Factory, object> _singletons = new ConcurrentDictionary<Factory, object>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _disposed;
        private string _disposeStackTrace;

        public Container() : this(Rules.Default) { }

        public Container(Rules rules) => Rules = rules ?? Rules.Default;

        public Container(Func<Rules, Rules> configure) : this(configure(Rules.Default)) { }

        public Rules Rules { get; }

        // ---------------------------------------------------------------- registration

        public void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered? ifAlreadyRegistered, bool isStaticallyChecked)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            ThrowIfDisposed();
            if (!isStaticallyChecked) Validate(factory, serviceType);
            if (factory is ReflectionFactory && factory.Reuse is TransientReuse && Rules.ThrowOnRegisteringDisposableTransient
                && !factory.Setup.AllowDisposableTransient && typeof(IDisposable).IsAssignableFrom(factory.ImplementationType))
                throw new ContainerException($"Registering the disposable transient {factory.ImplementationType} for {serviceType}: the container won't dispose it. " +
                                             "Use Setup.With(allowDisposableTransient: true) or rules.WithoutThrowOnRegisteringDisposableTransient().");

            var mode = ifAlreadyRegistered ?? Rules.DefaultIfAlreadyRegistered;
            lock (_lock)
            {
                if (!_registry.TryGetValue(serviceType, out var list))
                    _registry[serviceType] = list = new List<Registration>();

                if (serviceKey != null)
                {
                    var index = list.FindIndex(r => Equals(r.Key, serviceKey));
                    if (index < 0) list.Add(new Registration(serviceKey, factory));
                    else if (mode == IfAlreadyRegistered.Replace) list[index] = new Registration(serviceKey, factory);
                    else if (mode == IfAlreadyRegistered.Throw || mode == IfAlreadyRegistered.AppendNotKeyed)
                        throw new ContainerException($"{serviceType} is already registered with the key {serviceKey}.");
                    return;
                }

                var defaults = list.Where(r => r.Key == null).ToList();
                if (defaults.Count > 0)
                {
                    switch (mode)
                    {
                        case IfAlreadyRegistered.Throw:
                            throw new ContainerException($"{serviceType} is already registered (as {defaults[0].Factory.ImplementationType?.ToString() ?? "a delegate"}).");
                        case IfAlreadyRegistered.Keep:
                            return;
                        case IfAlreadyRegistered.AppendNewImplementation:
                            if (factory.ImplementationType != null && defaults.Any(r => r.Factory.ImplementationType == factory.ImplementationType)) return;
                            break;
                        case IfAlreadyRegistered.Replace:
                            list.RemoveAll(r => r.Key == null);
                            break;
                    }
                }
                list.Add(new Registration(null, factory));
            }
        }

        private static void Validate(Factory factory, Type serviceType)
        {
            if (factory is InstanceFactory)
            {
                var instanceType = factory.ImplementationType;
                if (instanceType != null && !serviceType.IsAssignableFrom(instanceType))
                    throw new ContainerException($"The instance of {instanceType} is not assignable to {serviceType}.");
                return;
            }
            if (!(factory is ReflectionFactory)) return;

            var impl = factory.ImplementationType;
            if (impl.IsAbstract || impl.IsInterface)
                throw new ContainerException($"Can't register the abstract type {impl} as an implementation of {serviceType}.");
            if (serviceType.IsGenericTypeDefinition != impl.IsGenericTypeDefinition)
                throw new ContainerException($"An open-generic implementation {impl} needs an open-generic service type, and back ({serviceType}).");
            var implements = serviceType.IsGenericTypeDefinition ? impl.ImplementsServiceType(serviceType) : serviceType.IsAssignableFrom(impl);
            if (!implements)
                throw new ContainerException($"{impl} does not implement the service type {serviceType}.");
        }

        public IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations()
        {
            lock (_lock)
            {
                return _registry
                    .SelectMany(pair => pair.Value.Select(r => new ServiceRegistrationInfo(r.Factory, pair.Key, r.Key)))
                    .OrderBy(info => info.FactoryRegistrationOrder)
                    .ToList();
            }
        }

        // ---------------------------------------------------------------- resolution

        public object GetService(Type serviceType) =>
            ResolveService(serviceType, null, IfUnresolved.ReturnDefaultIfNotRegistered, null);

        public object Resolve(Type serviceType, IfUnresolved ifUnresolved) =>
            ResolveService(serviceType, null, ifUnresolved, null);

        public object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, object[] args) =>
            ResolveService(serviceType, serviceKey, ifUnresolved, Args.Of(args));

        internal object ResolveService(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, Args args)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            ThrowIfDisposed();

            var factory = FindFactory(serviceType, serviceKey, throwIfMany: true);
            if (factory != null)
                return Make(factory, serviceType, args);

            if (serviceKey == null && SelfTypes.Contains(serviceType))
                return this;

            if (TryResolveWrapper(serviceType, serviceKey, args, out var wrapped))
                return wrapped;

            if (ifUnresolved != IfUnresolved.Throw)
                return null;

            throw new ContainerException($"Unable to resolve {Describe(serviceType, serviceKey)}: it is not registered{PathText()}");
        }

        /// <summary>The registered factory for the service and key (a default one when the key is
        /// null), closing an open-generic registration when needed; null if none.</summary>
        private Factory FindFactory(Type serviceType, object serviceKey, bool throwIfMany)
        {
            lock (_lock)
            {
                var found = Pick(serviceType, serviceKey, throwIfMany, out var many);
                if (found != null || many || !serviceType.IsConstructedGenericType) return found;

                var open = Pick(serviceType.GetGenericTypeDefinition(), serviceKey, throwIfMany, out _);
                return open is ReflectionFactory openFactory ? CloseGeneric(openFactory, serviceType) : null;
            }
        }

        private Factory Pick(Type serviceType, object serviceKey, bool throwIfMany, out bool many)
        {
            many = false;
            if (!_registry.TryGetValue(serviceType, out var list)) return null;
            if (serviceKey != null) return list.FirstOrDefault(r => Equals(r.Key, serviceKey))?.Factory;

            var defaults = list.Where(r => r.Key == null).ToList();
            if (defaults.Count == 1) return defaults[0].Factory;
            if (defaults.Count == 0) return null;
            many = true;
            if (!throwIfMany) return null;
            throw new ContainerException($"Expecting a single default registration of {serviceType} but found {defaults.Count}: " +
                                         string.Join(", ", defaults.Select(r => r.Factory.ImplementationType?.Name ?? "delegate")) +
                                         ". Resolve it with a key, or as IEnumerable" + PathText());
        }

        /// <summary>The closed factory made from an open-generic one for a closed service type, one
        /// per closed implementation type so a singleton is shared; null if it can't be closed.</summary>
        private ReflectionFactory CloseGeneric(ReflectionFactory open, Type closedServiceType)
        {
            var implDefinition = open.ImplementationType;
            var serviceDefinition = closedServiceType.GetGenericTypeDefinition();
            var pattern = SelfAndImplementedTypes(implDefinition)
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == serviceDefinition);
            if (pattern == null) return null;

            var map = new Dictionary<Type, Type>();
            if (!Unify(pattern, closedServiceType, map)) return null;
            var parameters = implDefinition.GetGenericArguments();
            if (parameters.Any(p => !map.ContainsKey(p))) return null;

            Type closedImpl;
            try { closedImpl = implDefinition.MakeGenericType(parameters.Select(p => map[p]).ToArray()); }
            catch (ArgumentException) { return null; } // a generic constraint is not met

            if (!_closedGenerics.TryGetValue((open, closedImpl), out var closed))
                _closedGenerics[(open, closedImpl)] = closed = new ReflectionFactory(closedImpl, open.Reuse, open.Made, open.Setup);
            return closed;
        }

        private static bool Unify(Type pattern, Type actual, Dictionary<Type, Type> map)
        {
            if (pattern.IsGenericParameter)
            {
                if (map.TryGetValue(pattern, out var bound)) return bound == actual;
                map[pattern] = actual;
                return true;
            }
            if (pattern.IsArray)
                return actual.IsArray && pattern.GetArrayRank() == actual.GetArrayRank() && Unify(pattern.GetElementType(), actual.GetElementType(), map);
            if (!pattern.ContainsGenericParameters) return pattern == actual;
            if (!actual.IsGenericType || pattern.GetGenericTypeDefinition() != actual.GetGenericTypeDefinition()) return false;

            var patternArgs = pattern.GetGenericArguments();
            var actualArgs = actual.GetGenericArguments();
            for (var i = 0; i < patternArgs.Length; i++)
                if (!Unify(patternArgs[i], actualArgs[i], map)) return false;
            return true;
        }

        internal static IEnumerable<Type> SelfAndImplementedTypes(Type type)
        {
            yield return type;
            for (var b = type.BaseType; b != null && b != typeof(object); b = b.BaseType) yield return b;
            foreach (var i in type.GetInterfaces()) yield return i;
        }

        /// <summary>Makes the service with its factory's reuse: a singleton once per factory.</summary>
        private object Make(Factory factory, Type serviceType, Args args)
        {
            if (!(factory.Reuse is SingletonReuse))
                return MakeOnPath(factory, serviceType, args);

            if (_singletons.TryGetValue(factory, out var existing)) return existing;
            lock (factory)
            {
                if (_singletons.TryGetValue(factory, out existing)) return existing;
                var made = MakeOnPath(factory, serviceType, args);
                lock (_lock)
                {
                    if (made is IDisposable disposable) _disposables.Add(disposable);
                    _singletons[factory] = made;
                }
                return made;
            }
        }

        private object MakeOnPath(Factory factory, Type serviceType, Args args)
        {
            var path = _path ??= new List<(Factory, Type)>();
            if (path.Any(p => p.Factory == factory))
                throw new ContainerException($"Recursive dependency detected when resolving {serviceType}{PathText()}");

            path.Add((factory, serviceType));
            try { return factory.Create(this, serviceType, args); }
            finally { path.RemoveAt(path.Count - 1); }
        }

        /// <summary>Calls the selected constructor with resolved parameters: an argument of a
        /// matching type first (each used once), else the service, else the parameter's default.</summary>
        internal object Construct(ReflectionFactory factory, Type serviceType, Args args)
        {
            var argTypes = Args.TypesOf(args);
            var ctor = SelectConstructor(factory, serviceType, argTypes, new HashSet<Factory>())
                       ?? throw new ContainerException($"No public constructor of {factory.ImplementationType} has arguments that can all be resolved{PathText()}");

            var parameters = ctor.GetParameters();
            var values = new object[parameters.Length];
            var used = new bool[argTypes.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                var argIndex = FindArg(p.ParameterType, argTypes, used);
                if (argIndex >= 0)
                {
                    used[argIndex] = true;
                    values[i] = args.Values[argIndex];
                }
                else if (p.IsOptional && !CanResolve(p.ParameterType, null, NoTypes, new HashSet<Factory>()))
                    values[i] = DefaultOf(p);
                else
                    values[i] = ResolveService(p.ParameterType, null, IfUnresolved.Throw, null);
            }
            return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        private ConstructorInfo SelectConstructor(ReflectionFactory factory, Type serviceType, Type[] argTypes, HashSet<Factory> checking)
        {
            var type = factory.ImplementationType;
            var selector = factory.Made.FactoryMethod ?? Rules.FactoryMethod;
            if (selector != null)
                return selector(new Request(this, serviceType, type, argTypes, checking))?.ConstructorOrMethodOrMember as ConstructorInfo;

            var ctors = type.GetConstructors();
            if (ctors.Length == 1) return ctors[0];
            throw new ContainerException(ctors.Length == 0
                ? $"{type} has no public constructor{PathText()}"
                : $"{type} has {ctors.Length} public constructors: register it with Made.Of(FactoryMethod.ConstructorWithResolvableArguments) or set that rule{PathText()}");
        }

        internal ConstructorInfo SelectConstructorWithResolvableArguments(Type type, Type[] argTypes, HashSet<Factory> checking)
        {
            var ctors = type.GetConstructors();
            if (ctors.Length <= 1) return ctors.FirstOrDefault();
            return ctors
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => ParametersResolvable(c, argTypes, checking));
        }

        private bool ParametersResolvable(ConstructorInfo ctor, Type[] argTypes, HashSet<Factory> checking)
        {
            var used = new bool[argTypes.Length];
            foreach (var p in ctor.GetParameters())
            {
                var argIndex = FindArg(p.ParameterType, argTypes, used);
                if (argIndex >= 0) used[argIndex] = true;
                else if (!p.IsOptional && !CanResolve(p.ParameterType, null, NoTypes, checking)) return false;
            }
            return true;
        }

        /// <summary>Whether the service could be resolved now, without making anything.</summary>
        private bool CanResolve(Type serviceType, object serviceKey, Type[] argTypes, HashSet<Factory> checking)
        {
            Factory factory;
            try { factory = FindFactory(serviceType, serviceKey, throwIfMany: false); }
            catch (ContainerException) { return false; }
            if (factory != null) return CanMake(factory, serviceType, argTypes, checking);

            if (serviceKey == null && SelfTypes.Contains(serviceType)) return true;
            if (!serviceType.IsGenericType) return false;

            var definition = serviceType.GetGenericTypeDefinition();
            var typeArgs = serviceType.GetGenericArguments();
            if (definition == typeof(IEnumerable<>)) return true;
            if (definition != typeof(Lazy<>) && !FuncTypes.Contains(definition)) return false;
            return Rules.FuncAndLazyWithoutRegistration ||
                   CanResolve(typeArgs[typeArgs.Length - 1], serviceKey, typeArgs.Take(typeArgs.Length - 1).ToArray(), checking);
        }

        private bool CanMake(Factory factory, Type serviceType, Type[] argTypes, HashSet<Factory> checking)
        {
            if (!(factory is ReflectionFactory reflection) || _singletons.ContainsKey(factory)) return true;
            if (!checking.Add(factory)) return false; // a dependency cycle
            try
            {
                var ctor = SelectConstructor(reflection, serviceType, argTypes, checking);
                return ctor != null && ParametersResolvable(ctor, argTypes, checking);
            }
            catch (ContainerException) { return false; }
            finally { checking.Remove(factory); }
        }

        private bool TryResolveWrapper(Type serviceType, object serviceKey, Args args, out object wrapped)
        {
            wrapped = null;
            if (!serviceType.IsGenericType) return false;
            var definition = serviceType.GetGenericTypeDefinition();
            var typeArgs = serviceType.GetGenericArguments();
            var inner = typeArgs[typeArgs.Length - 1];

            if (definition == typeof(IEnumerable<>))
            {
                var all = ResolveAll(inner, serviceKey, args).ToList();
                var array = Array.CreateInstance(inner, all.Count);
                for (var i = 0; i < all.Count; i++) array.SetValue(all[i], i);
                wrapped = array;
                return true;
            }

            if (definition != typeof(Lazy<>) && !FuncTypes.Contains(definition)) return false;
            var innerArgTypes = typeArgs.Take(typeArgs.Length - 1).ToArray();
            if (!Rules.FuncAndLazyWithoutRegistration && !CanResolve(inner, serviceKey, innerArgTypes, new HashSet<Factory>()))
                throw new ContainerException($"Unable to resolve {Describe(inner, serviceKey)} wrapped in {serviceType}: it is not registered " +
                                             $"(rules.WithFuncAndLazyWithoutRegistration() would defer this to first use){PathText()}");

            if (definition == typeof(Lazy<>))
                wrapped = LazyOfMethod.MakeGenericMethod(inner).Invoke(null, new object[] { (Func<object>)(() => ResolveService(inner, serviceKey, IfUnresolved.Throw, null)) });
            else
                wrapped = FuncMakers.GetOrAdd(serviceType, MakeFuncMaker)(funcArgs => ResolveService(inner, serviceKey, IfUnresolved.Throw, new Args(funcArgs, innerArgTypes)));
            return true;
        }

        private static Lazy<T> LazyOf<T>(Func<object> resolve) => new Lazy<T>(() => (T)resolve());

        /// <summary>Compiles, once per Func type, a maker of that Func over an invoker that gets the
        /// Func's arguments as an array.</summary>
        private static Func<Func<object[], object>, Delegate> MakeFuncMaker(Type funcType)
        {
            var typeArgs = funcType.GetGenericArguments();
            var parameters = typeArgs.Take(typeArgs.Length - 1).Select(Expression.Parameter).ToArray();
            var invoker = Expression.Parameter(typeof(Func<object[], object>), "invoker");
            var call = Expression.Invoke(invoker, Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            var func = Expression.Lambda(funcType, Expression.Convert(call, typeArgs[typeArgs.Length - 1]), parameters);
            return Expression.Lambda<Func<Func<object[], object>, Delegate>>(func, invoker).Compile();
        }

        /// <summary>Every registration of the service (with the key, if one is given), in
        /// registration order, open-generic ones closed.</summary>
        private IEnumerable<object> ResolveAll(Type serviceType, object serviceKey, Args args)
        {
            ThrowIfDisposed();
            var factories = new List<(int Order, Factory Factory)>();
            lock (_lock)
            {
                void Collect(Type type, bool close)
                {
                    if (!_registry.TryGetValue(type, out var list)) return;
                    foreach (var r in list.Where(r => serviceKey == null || Equals(r.Key, serviceKey)))
                    {
                        var factory = close ? (r.Factory is ReflectionFactory open ? CloseGeneric(open, serviceType) : null) : r.Factory;
                        if (factory != null) factories.Add((r.Factory.RegistrationOrder, factory));
                    }
                }

                Collect(serviceType, false);
                if (serviceType.IsConstructedGenericType) Collect(serviceType.GetGenericTypeDefinition(), true);
            }
            return factories.OrderBy(f => f.Order).Select(f => Make(f.Factory, serviceType, args)).ToList();
        }


        /// <summary>The first unused argument assignable to the parameter type, or -1.</summary>
        private static int FindArg(Type parameterType, Type[] argTypes, bool[] used)
        {
            for (var i = 0; i < argTypes.Length; i++)
            {
                if (used[i]) continue;
                var argType = argTypes[i];
                if (argType == null ? !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null : parameterType.IsAssignableFrom(argType))
                    return i;
            }
            return -1;
        }

        private static object DefaultOf(ParameterInfo p)
        {
            if (p.HasDefaultValue && p.DefaultValue != null && !(p.DefaultValue is DBNull) && !(p.DefaultValue is Missing))
                return p.DefaultValue;
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }

        private static string Describe(Type serviceType, object serviceKey) =>
            serviceKey == null ? serviceType.ToString() : $"{serviceType} with the key {serviceKey}";

        private static string PathText()
        {
            var path = _path;
            if (path == null || path.Count == 0) return ".";
            return "," + string.Concat(Enumerable.Reverse(path).Select(p =>
                $"{Environment.NewLine}  in {p.ServiceType}{(p.Factory.ImplementationType != null && p.Factory.ImplementationType != p.ServiceType ? $" ({p.Factory.ImplementationType})" : "")}"));
        }

        // ---------------------------------------------------------------- disposal

        private void ThrowIfDisposed()
        {
            if (!_disposed) return;
            throw new ContainerException(_disposeStackTrace == null
                ? "The container is disposed and can't be used (rules.WithCaptureContainerDisposeStackTrace() records where)."
                : $"The container is disposed and can't be used. It was disposed at:{Environment.NewLine}{_disposeStackTrace}");
        }

        /// <summary>Disposes the singletons the container made, the last made first. Registered
        /// instances belong to whoever registered them and are left alone.</summary>
        public void Dispose()
        {
            List<IDisposable> disposables;
            lock (_lock)
            {
                if (_disposed) return;
                _disposed = true;
                if (Rules.CaptureContainerDisposeStackTrace) _disposeStackTrace = Environment.StackTrace;
                disposables = Enumerable.Reverse(_disposables).ToList();
                _disposables.Clear();
                _singletons.Clear();
                _registry.Clear();
                _closedGenerics.Clear();
            }

            var errors = new List<Exception>();
            foreach (var disposable in disposables)
            {
                try { disposable.Dispose(); }
                catch (Exception e) { errors.Add(e); }
            }
            if (errors.Count > 0) throw new AggregateException("Disposing the container's singletons failed.", errors);
        }
    }
}
