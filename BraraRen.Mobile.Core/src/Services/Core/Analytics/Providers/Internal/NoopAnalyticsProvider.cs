/*
 * Meets the analytics provider contract but records nothing: each LogEvent call ignores its
 * arguments and returns a result that is already complete.
 */
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Analytics;

namespace BraraRen.Mobile.Core.Services.Core.Analytics.Providers.Internal
{
    public class NoopAnalyticsProvider : IAnalyticsProvider
    {
        public string ProviderIdentifier => "noop";

        public ValueTask LogEvent(
            string name, 
            ImmutableDictionary<string, object> data = null,
            CancellationToken canceller = default)
        {
            // A default ValueTask is already complete, so callers resume at once and nothing is
            // allocated.
            return default;
        }
    }
}
