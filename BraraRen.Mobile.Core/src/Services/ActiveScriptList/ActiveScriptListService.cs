/*
 * Wraps the active-script-list API for the app, caching two kinds of read and passing every other
 * call straight through. The API client, cache and dialog service are all resolved lazily on first
 * use. The summary and single-list reads store their responses through FetchAndCache under keys
 * from CacheKey. The matching GetCached methods read those same keys back without a network call
 * and pass null as the default, so they only return what an earlier fetch stored.
 */
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.ApiClient;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.ActiveScriptList
{
    public class ActiveScriptListService : ServiceBase<ActiveScriptListService>, IActiveScriptListService
    {
        /// <summary>
        /// Builds the cache keys shared by the fetch methods and the cached-read methods; both
        /// sides must use the same key for a cached read to find a fetched value.
        /// </summary>
        public class CacheKey
        {
            public static string ForAslsSummary => "asl.summary";

            /// <summary>
            /// Each list gets its own entry, separate from the summary: an aslId of "42" gives the
            /// key "asl.42".
            /// </summary>
            public static string ForAsl(string aslId) => $"asl.{aslId}";

        }
        
        /// <summary>
        /// Resolved on first read of MobileDialogService, like the other Lazy dependencies, so
        /// constructing the service does not build its collaborators.
        /// </summary>
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        
        public ActiveScriptListService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IActiveScriptListApi>> activeScriptListApiFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory
        )
            : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _activeScriptListApiFactory = activeScriptListApiFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
        }

        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        
        public ICache Cache => _cacheFactory.Value;
        /// <summary>
        /// Each access reads the factory's Api property; the Lazy creates the factory itself only
        /// once.
        /// </summary>
        public IActiveScriptListApi ActiveScriptListApi => _activeScriptListApiFactory.Value.Api;

        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IActiveScriptListApi>> _activeScriptListApiFactory;

        /// <summary>
        /// The summary key does not depend on the request, so each fetch writes to the same entry
        /// whatever the request held.
        /// </summary>
        public Task<GetAslsSummaryResponseDTO> FetchAslsSummary(GetAslsSummaryRequestDTO request,
            CancellationToken canceller)
        {
            return Cache.FetchAndCache(
                key: CacheKey.ForAslsSummary,
                () => ActiveScriptListApi.GetAslsSummary(request, canceller)
            );
        }

        public Task<GetAslsSummaryResponseDTO> GetCachedAslsSummary()
        {
            return Cache.GetOrDefault<GetAslsSummaryResponseDTO>(CacheKey.ForAslsSummary, def: null);
        }

        /// <summary>
        /// Activation and the other write calls below go straight to the API and touch no cache
        /// entry, so the cached summary or list can be stale after them until the next fetch.
        /// </summary>
        public Task<ActivateAslResponseDTO> ActivateAsl(ActivateAslRequestDTO request, CancellationToken canceller)
        {
            return ActiveScriptListApi.ActivateAsl(request, canceller);
        }

        public Task<GetAslResponseDTO> GetAsl(GetAslRequestDTO request, 
            CancellationToken canceller)
        {
            // The key comes from request.AslId, so fetching a list also changes what GetCachedAsl
            // returns for that id; the token is given both to the API call and to the cache step.
            return Cache.FetchAndCache(
                key: CacheKey.ForAsl(request.AslId),
                () => ActiveScriptListApi.GetAsl(request, canceller),
                canceller: canceller
            );
        }
        
        public Task<GetAslResponseDTO> GetCachedAsl(string aslId)
        {
            return Cache.GetOrDefault<GetAslResponseDTO>(CacheKey.ForAsl(aslId), def: null);
        }

        public Task<RequestAslActivationResponseDTO> RequestAslActivation(RequestAslActivationRequestDTO request, CancellationToken canceller) 
        {
            return ActiveScriptListApi.RequestAslActivation(request, canceller);
        }

        public Task<SetAslConsentStatusResponseDTO> SetAslConsentStatus(SetAslConsentStatusRequestDTO request, 
            CancellationToken canceller) 
        {
            return ActiveScriptListApi.SetAslConsentStatus(request, canceller);
        }

        public Task<SetAslScriptVisibilityResponseDTO> SetAslScriptVisibility(SetAslScriptVisibilityRequestDTO request, CancellationToken canceller) 
        {
            return ActiveScriptListApi.SetAslScriptVisibility(request, canceller);
        }

        public Task<CancelAslActivationRequestResponseDTO> CancelAslActivationRequest(CancelAslActivationRequestRequestDTO request, CancellationToken canceller) 
        {
            return ActiveScriptListApi.CancelAslActivationRequest(request, canceller);
        }

        /// <summary>
        /// Unlike the other pass-through calls this one awaits the API task, but the value handed
        /// back is the API's own result.
        /// </summary>
        public async Task<DeactivateAslResponseDTO> DeactivateAsl(DeactivateAslRequestDTO request,
            CancellationToken canceller)
        {
            return await ActiveScriptListApi.DeactivateAsl(request, canceller);
        }
    }
}
