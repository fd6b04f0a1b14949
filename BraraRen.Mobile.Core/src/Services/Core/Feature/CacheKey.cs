/*
 * Defines one string constant for use as a cache key.
 */
namespace BraraRen.Mobile.Core.Services.Core.Feature
{
    public class CacheKey
    {
        public const string ForUserFeatures = "user.features";
    }
}
