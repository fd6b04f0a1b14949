/*
 * Fetches the user's notification history from the user API and keeps the latest response in the
 * shared cache under a single key. FetchNotificationHistory refreshes that entry, and
 * GetCachedNotificationHistory reads it without a network call, returning null if nothing is
 * stored.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.NotificationHistory;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.NotificationHistory
{
    public class NotificationHistoryService
        : ServiceBase<NotificationHistoryService>
        , INotificationHistoryService
    {
        private readonly Lazy<ICache> _cacheFactory;
        public ICache Cache => _cacheFactory.Value;

        /// <summary>
        /// The history comes from the user API client rather than a client of its own.
        /// </summary>
        private readonly Lazy<IRefitApiFactory<IUserApi>> _userApiFactory;
        public IUserApi UserApi => _userApiFactory.Value.Api;

        public NotificationHistoryService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IUserApi>> userApiFactory
        ) : base(loggerFactory)
        {
            this._cacheFactory = cacheFactory;
            this._userApiFactory = userApiFactory;
        }

        public static class CacheKey
        {
            /// <summary>
            /// Both methods below read and write this key, so they always refer to the same entry.
            /// </summary>
            public const string ForNotificationHistory = "user.notificationHistory";
        }

        // CACHED NOTIFICATION HISTORY

        public Task<GetNotificationHistoryResponseDTO?> GetCachedNotificationHistory() => this.Cache.GetOrDefault<GetNotificationHistoryResponseDTO?>(CacheKey.ForNotificationHistory, null);
        /// <summary>
        /// Sends an empty request. The onError delegate returns whatever is already cached, which
        /// is null if no earlier fetch stored a value.
        /// </summary>
        public Task<GetNotificationHistoryResponseDTO> FetchNotificationHistory(
            CancellationToken canceller = default
        ) => this.Cache.FetchAndCache(
            key: CacheKey.ForNotificationHistory,
            getter: async () => await this.UserApi.GetNotificationHistory(
                request: new GetNotificationHistoryRequestDTO()
                {
                },
                canceller: canceller
            ),
            onError: async () => await this.GetCachedNotificationHistory(),
            canceller: canceller
        );
    }
}
