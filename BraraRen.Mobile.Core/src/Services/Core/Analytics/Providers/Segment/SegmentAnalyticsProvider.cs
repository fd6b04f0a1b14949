/*
 * Sends events and screen views to Segment and identifies the device by a session id. When a
 * stored auth token has a subject, that subject is attached as an external id in the event
 * context. The constructor initialises the global Segment client only when a non-blank API key is
 * configured, and then marks the provider Active. Every send goes through IfActive, so an
 * unconfigured provider does nothing. Secure storage and the session id provider are resolved
 * lazily, on the first send that reaches GetOptions.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Immutable;
using Xamarin.Essentials.Interfaces;
using BraraRen.Mobile.Core.Configuration.Models;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.SessionId;
using Segment;
using Segment.Model;

namespace BraraRen.Mobile.Core.Services.Core.Analytics.Providers.Segment
{
    public class SegmentAnalyticsProvider : IAnalyticsProvider
    {
        public string ProviderIdentifier => "segment";

        private readonly string _unauthenticatedSessionId;
        private readonly SegmentConfig _config;
        private readonly Lazy<ISecureStorage> _secureStorageFactory;
        private readonly Lazy<ISessionIdProvider> _sessionIdProviderFactory;
        protected ISecureStorage SecureStorage => _secureStorageFactory.Value;
        protected ISessionIdProvider SessionIdProvider => _sessionIdProviderFactory.Value;

        public SegmentAnalyticsProvider(
            IConfiguration configuration,
            Lazy<ISecureStorage> secureStorageFactory,
            Lazy<ISessionIdProvider> sessionIdProviderFactory)
        {
            // Created once per provider instance and used as the anonymous id whenever the session
            // id provider returns null. All unauthenticated events from this instance therefore
            // share one id.
            _unauthenticatedSessionId = $"unauthenticated_{Guid.NewGuid()}";
            _config = configuration.UnpackTo<SegmentConfig>("Segment");
            _secureStorageFactory = secureStorageFactory;
            _sessionIdProviderFactory = sessionIdProviderFactory;

            if (!string.IsNullOrWhiteSpace(_config.ApiKey))
            {
                global::Segment.Analytics.Initialize(_config.ApiKey);
                Active = true;
            }
        }

        public bool Active { get; set; }

        public void LogEvent(string eventKey, ImmutableDictionary<string, object> eventData)
        {
            IfActive(() =>
            {
                // CurrentUserId is always null, so Segment identifies the caller only through the
                // anonymous id set in GetOptions.
                global::Segment.Analytics.Client.Track(CurrentUserId, eventKey, eventData, GetOptions());
            });
        }

        public System.Threading.Tasks.ValueTask LogEvent(string name, ImmutableDictionary<string, object> data, System.Threading.CancellationToken canceller = default)
        {
            LogEvent(name, data ?? ImmutableDictionary<string, object>.Empty);
            return default;
        }

        public void LogNavigation(string screenKey, ImmutableDictionary<string, object> eventData)
        {
            IfActive(() =>
            {
                global::Segment.Analytics.Client.Screen(CurrentUserId, screenKey, eventData, GetOptions());
            });
        }

        public void Identify(ImmutableDictionary<string, object> properties)
        {
            IfActive(() =>
            {
            });
        }

        public string CurrentUserId => null;
        public string CurrentSessionId => SessionIdProvider.GetSessionId() ?? _unauthenticatedSessionId;

        /// <summary>
        /// Built fresh for each call, and reads the auth token synchronously from secure storage
        /// every time, so a login or logout shows up on the next event.
        /// </summary>
        private Options GetOptions()
        {
            var options = new Options().SetAnonymousId(CurrentSessionId);
            var subject = SecureStorage.GetOrDefaultSync<AuthToken>(AuthTokenManager.CacheKey.ForAuthToken)?.Subject;

            if (!string.IsNullOrWhiteSpace(subject))
            {
                options = options.SetContext(new Context()
                {
                    {"externalIds", new {type = "users", id = "none", value = subject, collection = "brararen_identity_id"}}
                });
            }

            return options;
        }

        /// <summary>
        /// GetOptions runs inside the action, so nothing runs while Active is false, not even the
        /// secure storage read. Active has a public setter, so callers can also switch sending off
        /// or on.
        /// </summary>
        public void IfActive(Action action)
        {
            if (Active)
                action();
        }
    }
}
