/*
 * Supplies the app version status from the version API, keeping it under one cache key.
 * GetCachedAppVersionStatus only reads the cache. FetchAppVersionStatus goes through
 * Cache.FetchAndCache with a call to the API as the source. Both use CacheKey.ForAppVersionStatus.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.AppVersion;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.AppVersion
{
    public class AppVersionService : ServiceBase<AppVersionService>, IAppVersionService
    {
        private readonly Lazy<ICache> _cacheFactory;

        public ICache Cache => _cacheFactory.Value;

        private readonly Lazy<IRefitApiFactory<IAppVersionApi>> _appVersionApiFactory;

        public IAppVersionApi AppVersionApi => _appVersionApiFactory.Value.Api;

        public AppVersionService(Lazy<ILogger> loggerFactory, Lazy<IRefitApiFactory<IAppVersionApi>> appVersionApiFactory, Lazy<ICache> cacheFactory) : base(loggerFactory)
        {
            _appVersionApiFactory = appVersionApiFactory;
            _cacheFactory = cacheFactory;
        }

        public Task<GetAppVersionStatusResponseDTO?> GetCachedAppVersionStatus()
        {
            // Yields null when nothing is stored under the key.
            return Cache.GetOrDefault<GetAppVersionStatusResponseDTO?>(CacheKey.ForAppVersionStatus, default);
        }
        
        /// <summary>
        /// A null request is replaced with a new default request DTO before the API call. The
        /// lambda passes the caller's canceller into the API call.
        /// </summary>
        public Task<GetAppVersionStatusResponseDTO> FetchAppVersionStatus(GetAppVersionStatusRequestDTO? request, CancellationToken canceller)
        {
            // Grab from cache if available and refresh
            return Cache.FetchAndCache(CacheKey.ForAppVersionStatus, () => AppVersionApi.GetAppVersionStatus(request ?? new GetAppVersionStatusRequestDTO(), canceller), null,
                true);
        }

        /// <summary>
        /// A single fixed key shared by the read and fetch methods; changing it changes both.
        /// </summary>
        public class CacheKey
        {
            public static string ForAppVersionStatus => "appversion.status";
        }
    }
}
