/*
 * Loads the user's bookings from the Bookings API and keeps the response in the cache so the list
 * can be shown again without a request. FetchBookings calls the API through FetchAndCache and
 * stores the result under one fixed key. GetCachedBookings reads that key back, so it only has
 * what an earlier fetch saved.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Bookings;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Address;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Bookings
{
    public class BookingService : ServiceBase<BookingService>, IBookingService
    {
        public class CacheKey
        {
            /// <summary>
            /// A single key covers all bookings, so every fetch writes to the same cache entry.
            /// </summary>
            public static string ForBookings => "bookings.list";
        }
        
        public BookingService(System.Lazy<ILogger> loggerFactory,
            System.Lazy<ICache> cacheFactory,
            System.Lazy<IRefitApiFactory<IBookingsApi>> bookingsApiFactory) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _bookingsApiFactory = bookingsApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        public IBookingsApi BookingsApi => _bookingsApiFactory.Value.Api;

        private readonly System.Lazy<ICache> _cacheFactory;
        private readonly System.Lazy<IRefitApiFactory<IBookingsApi>> _bookingsApiFactory;

        public Task<GetBookingsResponseDTO> FetchBookings(CancellationToken canceller)
        {
            return Cache.FetchAndCache(
                key: CacheKey.ForBookings,
                () => BookingsApi.GetBookings(new GetBookingsRequestDTO(),
                    canceller: canceller
                ),
                canceller: canceller
            );
        }

        public Task<GetBookingsResponseDTO> GetCachedBookings()
        {
            // Passes null as the default, so callers must handle a null result when no fetch has
            // stored anything yet.
            return Cache.GetOrDefault<GetBookingsResponseDTO>(
                key: CacheKey.ForBookings,
                def: null
            );
        }
    }
}
