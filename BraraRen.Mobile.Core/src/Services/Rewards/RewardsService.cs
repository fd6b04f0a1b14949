/*
 * Fronts the rewards API, caching the summary and the transaction history under fixed keys and
 * passing the loyalty-account calls straight through. The cache and the Refit client are resolved
 * lazily on first use of Cache or RewardsApi, so constructing the service touches neither. Each
 * Fetch method runs its API call through ICache.FetchAndCache under a CacheKey entry. The matching
 * GetCached method reads that same key back without any network call, falling back to the response
 * type's default.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.ApiClient;
using BraraRen.DTO.Rewards;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Rewards
{
    public class RewardsService : ServiceBase<RewardsService>,
                                  IRewardsService
    {
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IRewardsApi>> _rewardsApiFactory;

        public RewardsService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IRewardsApi>> rewardsApiFactory
        ) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _rewardsApiFactory = rewardsApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;

        /// <summary>
        /// The Lazy creates the factory once, but Api is read from that factory on every access.
        /// </summary>
        public IRewardsApi RewardsApi => _rewardsApiFactory.Value.Api;

        /// <summary>
        /// The token reaches the API call, but the cache step is given canceller: default.
        /// FetchRewardsTransactionHistory, by contrast, passes its token to both.
        /// </summary>
        public Task<GetRewardsSummaryResponseDTO> FetchRewardsSummary(GetRewardsSummaryRequestDTO request, CancellationToken canceller)
            => Cache.FetchAndCache(CacheKey.ForRewardsSummary,
                                   () => RewardsApi.GetRewardsSummary(request, canceller),
                                   canceller: default);

        /// <summary>
        /// Shares its key with FetchRewardsSummary and makes no API call.
        /// </summary>
        public Task<GetRewardsSummaryResponseDTO> GetCachedRewardsSummary()
            => Cache.GetOrDefault(CacheKey.ForRewardsSummary, default(GetRewardsSummaryResponseDTO));

        public Task<GetRewardsTransactionHistoryResponseDTO> FetchRewardsTransactionHistory(GetRewardsTransactionHistoryRequestDTO request, CancellationToken canceller)
            => Cache.FetchAndCache(CacheKey.ForRewardsTransactionHistory,
                                   () => RewardsApi.GetRewardsTransactionHistory(request, canceller),
                                   canceller: canceller);

        public Task<GetRewardsTransactionHistoryResponseDTO> GetCachedRewardsTransactionHistory()
            => Cache.GetOrDefault(CacheKey.ForRewardsTransactionHistory, default(GetRewardsTransactionHistoryResponseDTO));

        /// <summary>
        /// This call and the three below are uncached; each one goes to the API every time.
        /// </summary>
        public Task<RequestLoyaltyAccountConfirmationResponseDTO> RequestLoyaltyAccountConfirmation(RequestLoyaltyAccountConfirmationRequestDTO request, CancellationToken canceller)
            => RewardsApi.RequestLoyaltyAccountConfirmation(request, canceller);

        public Task<ConfirmLoyaltyAccountResponseDTO> ConfirmLoyaltyAccount(ConfirmLoyaltyAccountRequestDTO request, CancellationToken canceller)
            => RewardsApi.ConfirmLoyaltyAccount(request, canceller);

        public Task<LinkLoyaltyAccountResponseDTO> LinkLoyaltyAccount(LinkLoyaltyAccountRequestDTO request, CancellationToken canceller)
            => RewardsApi.LinkLoyaltyAccount(request, canceller);

        /// <summary>
        /// Unlike the other API calls here, the token is optional.
        /// </summary>
        public Task<GetRewardsVerificationContactResponseDTO> GetRewardsVerificationContact(GetRewardsVerificationContactRequestDTO request, CancellationToken canceller = default) =>
            RewardsApi.GetRewardsVerificationContact(request, canceller);

        /// <summary>
        /// Every key carries the rewards. prefix; renaming a key means entries stored under the old
        /// one are no longer found by these methods.
        /// </summary>
        public class CacheKey
        {
            public static string ForRewardsSummary => "rewards.rewards-summary";
            public static string ForRewardsTransactionHistory => "rewards.rewards-transaction-history";
        }
    }
}
