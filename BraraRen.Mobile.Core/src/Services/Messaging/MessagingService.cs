/*
 * Exposes customer messaging calls through an API client that is created on first use. Adding a
 * message and marking messages as viewed go straight to the server, while the message list also
 * passes through a shared cache under one fixed key. GetCustomerMessageList refreshes that cache
 * entry, and GetCachedCustomerMessageList reads it back without a network call.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Messaging;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Messaging
{
    public class MessagingService : ServiceBase<MessagingService>, IMessagingService
    {
        /// <summary>
        /// Both dependencies are Lazy, so the cache and the API client are resolved only when the
        /// properties below are first read.
        /// </summary>
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IMessagingApi>> _messagingApiFactory;

        public MessagingService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IMessagingApi>> messagingApiFactory
        ) : base(loggerFactory)
        {
            this._cacheFactory = cacheFactory;
            this._messagingApiFactory = messagingApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        public IMessagingApi MessagingApi => _messagingApiFactory.Value.Api;

        public class CacheKey
        {
            /// <summary>
            /// The fetch method and the cached-read method below share this key.
            /// </summary>
            public static string ForCustomerMessageList => "messaging.message-list";
        }

        public Task<AddCustomerMessageResponseDTO> AddCustomerMessage(
            AddCustomerMessageRequestDTO request,
            CancellationToken canceller = default
        ) => this.MessagingApi.AddCustomerMessage(
            request: request,
            canceller: canceller
        );

        /// <summary>
        /// Every request writes to the same cache key, so the stored list is the result of the most
        /// recent call, whatever that request contained.
        /// </summary>
        public Task<GetCustomerMessageListResponseDTO> GetCustomerMessageList(
            GetCustomerMessageListRequestDTO request,
            CancellationToken canceller = default
        ) => this.Cache.FetchAndCache(
            key: CacheKey.ForCustomerMessageList,
            getter: () => this.MessagingApi.GetCustomerMessageList(
                request: request,
                canceller: canceller
            ),
            canceller: canceller
        );

        /// <summary>
        /// Makes no request and returns null when nothing has been cached under the list key.
        /// </summary>
        public Task<GetCustomerMessageListResponseDTO?> GetCachedCustomerMessageList() => this.Cache.GetOrDefault<GetCustomerMessageListResponseDTO?>(CacheKey.ForCustomerMessageList, null);

        public Task<SetCustomerMessageListAsViewedResponseDTO> SetCustomerMessageListAsViewed(
            SetCustomerMessageListAsViewedRequestDTO request,
            CancellationToken canceller = default
        ) => this.MessagingApi.SetCustomerMessageListAsViewed(
            request: request,
            canceller: canceller
        );
    }
}
