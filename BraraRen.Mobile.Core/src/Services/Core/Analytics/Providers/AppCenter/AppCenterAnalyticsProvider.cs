/*
 * Forwards analytics events to the App Center Analytics SDK. The SDK takes only string property
 * values, so every event property is converted to a string before tracking. Navigation and
 * identify calls become ordinary events named "navigate-to" and "identify", and the ValueTask
 * overload runs synchronously.
 */
using System.Collections.Immutable;
using System.Linq;

namespace BraraRen.Mobile.Core.Services.Core.Analytics.Providers.AppCenter
{
    public class AppCenterAnalyticsProvider : IAnalyticsProvider
    {
        public string ProviderIdentifier => "appcenter";

        public void LogEvent(string eventKey, ImmutableDictionary<string, object> eventData)
        {
            // Each value is converted with ToString, so structured values arrive as their type's
            // string form rather than as nested data.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventKey, eventData.ToDictionary(x => x.Key, x => x.Value.ToString()));
        }

        public System.Threading.Tasks.ValueTask LogEvent(string name, ImmutableDictionary<string, object> data, System.Threading.CancellationToken canceller = default)
        {
            LogEvent(name, data ?? ImmutableDictionary<string, object>.Empty);
            return default;
        }

        public void LogNavigation(string screenKey, ImmutableDictionary<string, object> eventData)
        {
            // ImmutableDictionary.Add returns a new dictionary and leaves the caller's instance
            // unchanged. It throws if eventData already holds a different "screenKey" value.
            LogEvent("navigate-to", eventData.Add("screenKey", screenKey));
        }

        public void Identify(ImmutableDictionary<string, object> properties)
        {
            LogEvent("identify", properties);
        }
    }
}
