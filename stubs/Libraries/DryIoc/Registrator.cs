// Stand-in for DryIoc (the IoC container, v4 API): the registration extension methods
// (Register, RegisterMany, RegisterInstance, RegisterDelegate, ImplementsServiceType).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public static class Registrator
    {
        // Types that RegisterMany never registers a service under.
        private static readonly Type[] ExcludedGeneralPurposeServiceTypes =
        {
            typeof(object), typeof(ValueType), typeof(IDisposable), typeof(IAsyncDisposable), typeof(ICloneable),
            typeof(IComparable), typeof(IComparable<>), typeof(IEquatable<>), typeof(IFormattable),
            typeof(System.Runtime.Serialization.ISerializable),
        };

        public static void Register(this IRegistrator registrator, Type serviceType, Type implementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new ReflectionFactory(implementationType, reuse, made, setup), serviceType, serviceKey, ifAlreadyRegistered, false);

        public static void Register(this IRegistrator registrator, Type serviceAndImplementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(serviceAndImplementationType, serviceAndImplementationType, reuse, made, setup, ifAlreadyRegistered, serviceKey);

        public static void Register<TService, TImplementation>(this IRegistrator registrator,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
            where TImplementation : TService =>
            registrator.Register(typeof(TService), typeof(TImplementation), reuse, made, setup, ifAlreadyRegistered, serviceKey);

        public static void Register<TServiceAndImplementation>(this IRegistrator registrator,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(typeof(TServiceAndImplementation), typeof(TServiceAndImplementation), reuse, made, setup, ifAlreadyRegistered, serviceKey);

        /// <summary>Registers each implementation type under all the types it implements (itself,
        /// its base classes and interfaces, less general-purpose ones such as IDisposable; public ones
        /// only unless nonPublicServiceTypes) that pass serviceTypeCondition. One factory serves them
        /// all, so a singleton is the same instance under every service type.</summary>
        public static void RegisterMany(this IRegistrator registrator, Type[] implTypes,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null,
            Func<Type, bool> serviceTypeCondition = null, bool nonPublicServiceTypes = false, object serviceKey = null)
        {
            foreach (var implType in implTypes)
            {
                var serviceTypes = GetImplementedServiceTypes(implType, nonPublicServiceTypes)
                    .Where(t => serviceTypeCondition == null || serviceTypeCondition(t))
                    .ToList();
                if (serviceTypes.Count == 0)
                    throw new ContainerException($"RegisterMany found no service type to register {implType} under.");

                var factory = new ReflectionFactory(implType, reuse, made, setup);
                foreach (var serviceType in serviceTypes)
                    registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered, false);
            }
        }

        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance,
            IfAlreadyRegistered? ifAlreadyRegistered = null, Setup setup = null, object serviceKey = null) =>
            registrator.RegisterInstance(typeof(TService), instance, ifAlreadyRegistered, setup, serviceKey);

        public static void RegisterInstance(this IRegistrator registrator, Type serviceType, object instance,
            IfAlreadyRegistered? ifAlreadyRegistered = null, Setup setup = null, object serviceKey = null) =>
            registrator.Register(new InstanceFactory(instance, setup), serviceType, serviceKey, ifAlreadyRegistered, false);

        public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<TService> factoryDelegate,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new DelegateFactory(_ => factoryDelegate(), reuse, setup), typeof(TService), serviceKey, ifAlreadyRegistered, false);

        /// <summary>Whether the type is, derives from or implements the service type; an open-generic
        /// service type matches any of its closed forms.</summary>
        public static bool ImplementsServiceType(this Type type, Type serviceType) =>
            serviceType.IsGenericTypeDefinition
                ? Container.SelfAndImplementedTypes(type).Any(t => t.IsGenericType && t.GetGenericTypeDefinition() == serviceType)
                : type == serviceType || Container.SelfAndImplementedTypes(type).Contains(serviceType);

        public static bool ImplementsServiceType<TService>(this Type type) => type.ImplementsServiceType(typeof(TService));

        /// <summary>The types RegisterMany registers an implementation under. For an open-generic
        /// implementation: the generic definitions of those that take exactly its type parameters.</summary>
        public static Type[] GetImplementedServiceTypes(this Type type, bool nonPublicServiceTypes = false)
        {
            var serviceTypes = Container.SelfAndImplementedTypes(type)
                .Where(t => t == type || nonPublicServiceTypes || t.IsPublic || t.IsNestedPublic)
                .Where(t => !ExcludedGeneralPurposeServiceTypes.Contains(t.IsGenericType ? t.GetGenericTypeDefinition() : t));

            if (type.IsGenericTypeDefinition)
            {
                var parameters = type.GetGenericArguments();
                serviceTypes = serviceTypes
                    .Where(t => t == type || (t.IsGenericType && t.GetGenericArguments().Length == parameters.Length &&
                                              t.GetGenericArguments().All(parameters.Contains) &&
                                              t.GetGenericArguments().Distinct().Count() == parameters.Length))
                    .Select(t => t == type ? type : t.GetGenericTypeDefinition());
            }
            return serviceTypes.Distinct().ToArray();
        }
    }
}
