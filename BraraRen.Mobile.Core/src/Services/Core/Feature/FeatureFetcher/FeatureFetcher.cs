/*
 * Fetches the user's feature flags from the server and passes them to the cache, which returns
 * them. The cache and API factory are resolved lazily on first use, so the constructor only stores
 * them, and each call builds a fresh request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Feature;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.Feature.FeatureFetcher;
public class FeatureFetcher : ServiceBase<FeatureFetcher> , IFeatureFetcher
{
    
    private readonly System.Lazy<ICache> _cacheFactory;
    private readonly System.Lazy<IRefitApiFactory<IFeatureApi>> _featureApiFactory;
    
    protected ICache Cache => _cacheFactory.Value;

    /// <summary>
    /// Reads Api from the factory on every access, so callers see whatever client the factory
    /// currently hands out.
    /// </summary>
    public IFeatureApi FeatureApi => _featureApiFactory.Value.Api;

    public FeatureFetcher(
        System.Lazy<ILogger> loggerFactory, 
        System.Lazy<ICache> cacheFactory, 
        System.Lazy<IRefitApiFactory<IFeatureApi>> featureApiFactory
        )
        : base(loggerFactory) 
    {
        _cacheFactory = cacheFactory;
        _featureApiFactory = featureApiFactory;
    }

    /// <summary>
    /// The API call gets a default token, so it cannot be cancelled; only the FeatureFlags
    /// dictionary from the response is handed to the cache.
    /// </summary>
    public Task<Dictionary<string, FeatureInfo>?> FetchUserFeatures()
    {
        // Writes under the same "user.features" key that FeatureService reads, so renaming one key
        // silently leaves HasFeature returning false for every feature.
        return
            Cache.FetchAndCache<Dictionary<string, FeatureInfo>?>(
                key: "user.features",
                async () =>
                    (await FeatureApi.GetFeatureFlags(new GetFeatureFlagsRequestDTO(), default))
                    .FeatureFlags
            );
    }



}
