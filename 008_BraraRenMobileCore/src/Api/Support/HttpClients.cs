using System;
using System.Net.Http;
using Microsoft.Extensions.Configuration;

namespace BraraRen.Mobile.Core.Api.Support
{
    /// <summary>
    /// The HTTP client of the app's API: its base address is Api:Url.
    /// </summary>
    public class MobileHttpClient : HttpClient
    {
        public MobileHttpClient(MobileHttpClientHandler handler, IConfiguration configuration) : base(handler, disposeHandler: false)
        {
            BaseAddress = new Uri(configuration["Api:Url"]);
        }
    }

    /// <summary>
    /// The HTTP client of the identity API: its base address is Identity:Url, or Api:Url when that is
    /// blank (one server for both).
    /// </summary>
    public class IdentityHttpClient : HttpClient
    {
        public IdentityHttpClient(IdentityHttpClientHandler handler, IConfiguration configuration) : base(handler, disposeHandler: false)
        {
            var url = configuration["Identity:Url"];
            BaseAddress = new Uri(string.IsNullOrWhiteSpace(url) ? configuration["Api:Url"] : url);
        }
    }
}
