/*
 * Forwards analytics events and user properties to every registered analytics provider. Each call
 * goes through ForEachProvider, which awaits the providers one after another. It logs any
 * exception with the provider's identifier instead of rethrowing it, so one failing provider never
 * stops the ones after it or reaches the caller. The provider list and the static Instance are
 * both resolved lazily, on first use, rather than at construction.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Screens;
using BraraRen.Mobile.Core.Services.Core.Analytics.Providers;
using BraraRen.Mobile.Core.Services.Core.Analytics.Providers.Internal;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using Serilog;
using Serilog.Core;
using Microsoft.Extensions.Configuration;

using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.Analytics
{
    public class AnalyticsService : ServiceBase<AnalyticsService>, IAnalyticsService
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory alone is thread-safe, so the container is asked only
        /// once even under concurrent first access. The null-forgiving operator means a null
        /// resolve result would simply surface as a null Instance.
        /// </summary>
        private static readonly Lazy<IAnalyticsService> _instanceFactory = new Lazy<IAnalyticsService>(() => PrismContainerExtension.Resolve<IAnalyticsService>()!);

        public static IAnalyticsService Instance => _instanceFactory.Value;

        private readonly Lazy<IEnumerable<IAnalyticsProvider>> _analyticsProvidersFactory;

        /// <summary>
        /// Read on every call, so providers are enumerated afresh for each event.
        /// </summary>
        protected IEnumerable<IAnalyticsProvider> AnalyticsProviders => _analyticsProvidersFactory.Value;

        public AnalyticsService(Lazy<ILogger> loggerFactory, Lazy<IEnumerable<IAnalyticsProvider>> analyticsProvidersFactory) : base(loggerFactory)
        {
            _analyticsProvidersFactory = analyticsProvidersFactory;
        }

        /// <summary>
        /// Because errors are caught per provider, this completes normally even if every provider
        /// throws.
        /// </summary>
        public async ValueTask LogEvent(string name, ImmutableDictionary<string, object>? data = default, CancellationToken canceller = default)
        {
            await ForEachProvider(async p =>
            {
                await p.LogEvent(name, data, canceller);
            }, $"log event {name}");
        }

        /// <summary>
        /// Sends the properties to every provider; one provider failing does not stop the rest.
        /// </summary>
        public ValueTask Identify(ImmutableDictionary<string, object> properties) =>
            ForEachProvider(p =>
            {
                // The provider's Identify is called synchronously and a completed ValueTask is
                // returned, so only exceptions it throws during the call reach the catch in
                // ForEachProvider.
                p.Identify(properties);
                return default;
            }, "identify");

        /// <summary>
        /// Providers run sequentially rather than in parallel, so a slow provider delays the later
        /// ones. The description only labels the log entry: an event named signup is logged as "log
        /// event signup".
        /// </summary>
        private async ValueTask ForEachProvider(Func<IAnalyticsProvider, ValueTask> action, string description)
        {
            foreach (var provider in AnalyticsProviders)
            {
                try
                {
                    await action(provider);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occurred when attempting to {ActionDescription} against provider {Provider}", description, provider.ProviderIdentifier);
                }
            }
        }
    }
}
