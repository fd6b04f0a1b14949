/*
 * Provides address lookup: suggestions for partial input and details for a chosen place, both
 * forwarded to the Address API, which a lazy Refit factory builds on first use. Neither call reads
 * or writes the cache, so every lookup reaches the API.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Address;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Address
{
    public class AddressService : ServiceBase<AddressService>,
                                      IAddressService
    {
        public static class CacheKey
        {
            public const string ForSavedAddress = "user.address.cache";
        }
        
        public AddressService(System.Lazy<ILogger> loggerFactory,
                                System.Lazy<ICache> cacheFactory,
                                System.Lazy<IRefitApiFactory<IAddressApi>> addressApiFactory) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _addressApiFactory = addressApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        /// <summary>
        /// Reads the Api from the factory created by the Lazy, so no API client is made until the
        /// first lookup.
        /// </summary>
        public IAddressApi AddressApi => _addressApiFactory.Value.Api;

        private readonly System.Lazy<ICache> _cacheFactory;
        private readonly System.Lazy<IRefitApiFactory<IAddressApi>> _addressApiFactory;

        /// <summary>
        /// Forwards the request and token as given; failures and cancellation reach the caller
        /// through the returned task.
        /// </summary>
        public Task<GetAddressSuggestionResponseDTO> GetAddressSuggestion(GetAddressSuggestionRequestDTO request, CancellationToken canceller)
        {
            return AddressApi.GetAddressSuggestion(request, canceller);
        }

        public Task<GetPlaceDetailsResponseDTO> GetPlaceDetails(GetPlaceDetailsRequestDTO request, CancellationToken canceller)
        {
            return AddressApi.GetPlaceDetails(request, canceller);
        }
    }
}
