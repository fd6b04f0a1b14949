// Stand-in for DryIoc (the IoC container, v4 API): the resolution extension methods
// (Resolve typed / by Type / by key / with arguments, ResolveMany).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public static class Resolver
    {
        public static object Resolve(this IResolver resolver, Type serviceType) =>
            resolver.Resolve(serviceType, IfUnresolved.Throw);

        /// <summary>Resolves with arguments that are passed to the service's constructor by type.</summary>
        public static object Resolve(this IResolver resolver, Type serviceType, object[] args,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, Type requiredServiceType = null, object serviceKey = null) =>
            resolver.Resolve(serviceType, serviceKey, ifUnresolved, requiredServiceType, args);

        public static object Resolve(this IResolver resolver, Type serviceType, object serviceKey,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, Type requiredServiceType = null, object[] args = null) =>
            resolver.Resolve(serviceType, serviceKey, ifUnresolved, requiredServiceType, args);

        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            Cast<TService>(resolver.Resolve(typeof(TService), ifUnresolved));

        public static TService Resolve<TService>(this IResolver resolver, object[] args,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, Type requiredServiceType = null, object serviceKey = null) =>
            Cast<TService>(resolver.Resolve(typeof(TService), serviceKey, ifUnresolved, requiredServiceType, args));

        public static TService Resolve<TService>(this IResolver resolver, object serviceKey,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, Type requiredServiceType = null, object[] args = null) =>
            Cast<TService>(resolver.Resolve(typeof(TService), serviceKey, ifUnresolved, requiredServiceType, args));

        /// <summary>Every registration of the service (only the keyed one when a key is given),
        /// in registration order. They are resolved at the call whatever the behavior.</summary>
        public static IEnumerable<TService> ResolveMany<TService>(this IResolver resolver, Type requiredServiceType = null,
            ResolveManyBehavior behavior = ResolveManyBehavior.AsLazyEnumerable, object[] args = null, object serviceKey = null) =>
            resolver.ResolveMany(typeof(TService), serviceKey, requiredServiceType, args).Cast<TService>().ToArray();

        public static IEnumerable<object> ResolveMany(this IResolver resolver, Type serviceType,
            ResolveManyBehavior behavior = ResolveManyBehavior.AsLazyEnumerable, object[] args = null, object serviceKey = null) =>
            resolver.ResolveMany(serviceType, serviceKey, null, args);

        private static TService Cast<TService>(object service) => service == null ? default : (TService)service;
    }
}
