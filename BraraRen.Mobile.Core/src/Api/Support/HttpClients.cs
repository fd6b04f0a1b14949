using System;
using System.Net.Http;
using BraraRen.DTO.Http;
using Microsoft.Extensions.Configuration;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Api.Support
{
    /// <summary>
    /// The HTTP client of the app's API: its base address is Api:Url; every call names the app and
    /// its version (the DTO's HttpHeaders), which e.g. the app-version status is computed from.
    /// </summary>
    public class MobileHttpClient : HttpClient
    {
        public MobileHttpClient(MobileHttpClientHandler handler, IConfiguration configuration, IAppInfo appInfo, IDeviceInfo deviceInfo) : base(handler, disposeHandler: false)
        {
            BaseAddress = new Uri(configuration["Api:Url"]);
            DefaultRequestHeaders.Add(HttpHeaders.AppVersion, appInfo.VersionString);
            DefaultRequestHeaders.Add(HttpHeaders.AppBuild, appInfo.BuildString);
            DefaultRequestHeaders.Add(HttpHeaders.AppIdentifier, appInfo.PackageName);
            DefaultRequestHeaders.Add(HttpHeaders.DevicePlatform, $"{deviceInfo.Platform}");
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
