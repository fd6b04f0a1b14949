/*
 * Sends single analytics events to the app's own API as a JSON POST through the shared
 * MobileHttpClient. The target address is built once, at construction, from configuration. Any
 * exception during serialization or sending is logged and swallowed, so analytics never fails the
 * caller, which matches how AnalyticsService treats providers.
 */
using BraraRen.Mobile.Core.Api.Support;
using Serilog;
using System;
using System.Collections.Immutable;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Core.Services.Core.Analytics.Providers.Internal
{
    public class MobileApiAnalyticsProvider : ServiceBase<MobileApiAnalyticsProvider>, IAnalyticsProvider
    {
        private readonly string _url;

        public string ProviderIdentifier => "mobile-api";
        
        private readonly Lazy<MobileHttpClient> _mobileHttpClientFactory;

        public MobileHttpClient MobileHttpClient => _mobileHttpClientFactory.Value;
        
        public MobileApiAnalyticsProvider(Lazy<ILogger> loggerFactory, Lazy<MobileHttpClient> mobileHttpClientFactory, IConfiguration configuration) : base(loggerFactory)
        {
            _mobileHttpClientFactory = mobileHttpClientFactory;
            // The IConfiguration indexer returns null for a missing key, which concatenates as
            // empty and leaves just "/submit-analytics". A configured base X becomes
            // X/submit-analytics.
            _url = configuration["Api:Url"] + "/submit-analytics";
        }
        
        public async ValueTask LogEvent(string name, ImmutableDictionary<string, object>? data = default, CancellationToken canceller = default)
        {
            try
            {
                // With null options the serializer uses its defaults and keeps the anonymous
                // members' names as written. The body is therefore
                // {"events":[{"name":...,"data":...}]}, with "data":null when no data is given.
                StringContent postData = new StringContent(JsonSerializer.Serialize(new
                {
                    events = new[]
                    {
                        new
                        {
                            name, data
                        }
                    }
                }, (JsonSerializerOptions?)null), Encoding.UTF8, "application/json");
        
                // Only thrown exceptions are handled here; cancelling through canceller also lands
                // in the catch and is logged as an error.
                await MobileHttpClient.PostAsync(_url, postData, canceller);    
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to submit analytics data");
            }
        }
    }
}
