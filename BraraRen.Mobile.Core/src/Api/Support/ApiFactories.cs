using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using CustomerApi.Shared.Converters;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;
using Refit;

namespace BraraRen.Mobile.Core.Api.Support
{
    /// <summary>
    /// Gives the client of the Refit interface T, talking to the app's API (Api:Url).
    /// </summary>
    public interface IRefitApiFactory<out T>
    {
        T Api { get; }
    }

    /// <summary>
    /// Gives the client of the Refit interface T, talking to the identity API.
    /// </summary>
    public interface IIdentityApiFactory<out T>
    {
        T Api { get; }
    }

    /// <summary>
    /// Makes the client once, on first use, over the shared MobileHttpClient; its handler adds the
    /// signed-in customer's token to the calls that name an Authorization header.
    /// </summary>
    public class RefitApiFactory<T> : IRefitApiFactory<T>
    {
        private readonly Lazy<T> _api;

        public RefitApiFactory(MobileHttpClient httpClient)
        {
            _api = new Lazy<T>(() => RestService.For<T>(httpClient, ApiJson.RefitSettings));
        }

        public T Api => _api.Value;
    }

    public class IdentityApiFactory<T> : IIdentityApiFactory<T>
    {
        private readonly Lazy<T> _api;

        public IdentityApiFactory(IdentityHttpClient httpClient)
        {
            _api = new Lazy<T>(() => RestService.For<T>(httpClient, ApiJson.RefitSettings));
        }

        public T Api => _api.Value;
    }

    /// <summary>
    /// The JSON of the wire: web defaults (camelCase names, case-insensitive reads), enums by name,
    /// NodaTime types, and the dashboard's polymorphic elements. [JsonPropertyName] on a DTO wins.
    /// </summary>
    public static class ApiJson
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters =
            {
                new JsonStringEnumConverter(),
                new DashboardElementConverter(),
            }
        }.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);

        public static readonly RefitSettings RefitSettings = new(new SystemTextJsonContentSerializer(Options));
    }
}
