/*
 * Wraps the store lookup API and derives a delivery zone label for an order consignment. The
 * suburb, store list and store profile calls go straight to the API with no caching.
 * GetDeliveryZoneForConsignment searches for stores around the consignment's coordinates and reads
 * the requested store's zone from the results.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.ApiClient;
using BraraRen.DTO.StoreLookup;
using ShoppingApi.Shared.DTO.Order;
using Serilog;

namespace BraraRen.Mobile.Core.Services.StoreLookup
{
    public class StoreLookupService : ServiceBase<StoreLookupService>,
                                      IStoreLookupService
    {
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IStoreLookupApi>> _storeLookupApiFactory;

        public ICache Cache => _cacheFactory.Value;

        public IStoreLookupApi StoreLookupApi => _storeLookupApiFactory.Value.Api;

        public StoreLookupService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IStoreLookupApi>> storeLookupApiFactory
        ) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _storeLookupApiFactory = storeLookupApiFactory;
        }

        public Task<GetSuburbsResponseDTO> GetSuburbs(GetSuburbsRequestDTO request, CancellationToken canceller = default)
            => StoreLookupApi.GetSuburbs(request, canceller);

        public Task<GetStoresResponseDTO> GetStores(GetStoresRequestDTO request, CancellationToken canceller = default)
            => StoreLookupApi.GetStores(request, canceller);

        /// <summary>
        /// Builds the single-field request from storeId, so callers pass only the id.
        /// </summary>
        public Task<GetStoreResponseDTO> FetchStoreProfile(string storeId, CancellationToken canceller = default) =>
            StoreLookupApi.GetStore(new GetStoreRequestDTO { StoreId = storeId }, canceller);

        public async Task<string> GetDeliveryZoneForConsignment(string storeId, OrderConsignment consignment, CancellationToken canceller = default)
        {
            // A null consignment, or a missing coordinate, makes the search start from 0 on that
            // axis. A store beyond the 500 km radius is not returned, and the method then gives
            // null.
            var request = new GetStoresRequestDTO {
                Lat = (double)(consignment?.Lat ?? 0),
                Lng = (double)(consignment?.Lng ?? 0),
                RangeInKilometres = 500
            };

            var storeResp = await GetStores(request, canceller);

            // Store ids are compared with ordinal, case-sensitive string equality; when no store
            // matches, the zone is null.
            var deliveryZone = storeResp
                .Results
                .FirstOrDefault(x => x.StoreId == storeId)
                ?.DeliveryZone;

            // Only zones 1, 2 and 3 produce a label, so 2 gives "Zone2". Any other value,
            // including a null zone, returns null.
            if (deliveryZone is 1 or 2 or 3)
            {
                return $"Zone{deliveryZone}";
            }

            return null;
        }
    }
}
