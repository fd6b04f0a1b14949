using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.DTO.Feature;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.Feature.FeatureService;
/// <summary>
/// Answers feature questions from the user feature dictionary stored in the cache under
/// "user.features". Every call re-reads the cache. A missing entry becomes an empty dictionary, so
/// HasFeature returns false and GetFeatureInfo returns null instead of throwing.
/// </summary>
public class FeatureService : ServiceBase<FeatureService>, IFeatureService
{
    private readonly System.Lazy<ICache> _cacheFactory;

    protected ICache Cache => _cacheFactory.Value;

    public FeatureService(
        System.Lazy<ILogger> loggerFactory, 
        System.Lazy<ICache> cacheFactory) : base(loggerFactory)
    {
        _cacheFactory = cacheFactory;
    }

    public async Task<bool> HasFeature(string feature)
    {
        var userFeatures = await GetCachedUserFeatures();
        // A feature that is present but disabled also yields false.
        return userFeatures.TryGetValue(feature, out var featureInfo) && featureInfo.Enabled;
    }

    public async Task<FeatureInfo<T>?> GetFeatureInfo<T>(string feature)
    {
        var userFeatures = await GetCachedUserFeatures();

        // The as cast returns null when the stored info is not a FeatureInfo of the requested T,
        // which looks the same to callers as a missing feature.
        return userFeatures.TryGetValue(feature, out var featureInfo)
            ? featureInfo as FeatureInfo<T>
            : null;
    }

    public async Task<Dictionary<string, FeatureInfo>> GetCachedUserFeatures()
    {

        return await Cache
                .GetOrDefault<Dictionary<string, FeatureInfo>?>(
                    key: "user.features",
                    def: null
                ) 
                      ?? new Dictionary<string, FeatureInfo>();
    }
}
