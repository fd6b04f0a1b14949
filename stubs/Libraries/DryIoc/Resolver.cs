// Stand-in for DryIoc (the IoC container, v4 API): the resolution extension methods
// (Resolve typed / by Type / by key / with arguments).
using System;

namespace DryIoc
{
    public static class Resolver
    {
        public static object Resolve(this IResolver resolver, Type serviceType) =>
            resolver.Resolve(serviceType, IfUnresolved.Throw);

        /// <summary>Resolves with arguments that are passed to the service's constructor by type.</summary>
        public static object Resolve(this IResolver resolver, Type serviceType, object[] args,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, object serviceKey = null) =>
            resolver.Resolve(serviceType, serviceKey, ifUnresolved, args);

        public static object Resolve(this IResolver resolver, Type serviceType, object serviceKey,
            IfUnresolved ifUnresolved = IfUnresolved.Throw, object[] args = null) =>
            resolver.Resolve(serviceType, serviceKey, ifUnresolved, args);

        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            Cast<TService>(resolver.Resolve(typeof(TService), ifUnresolved));

        private static TService Cast<TService>(object service) => service == null ? default : (TService)service;
    }
}
