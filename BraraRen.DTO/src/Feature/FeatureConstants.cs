/*
 * Holds the feature key string for debug powers.
 */
namespace BraraRen.DTO.Feature
{
    public static class FeatureConstants
    {
        public const string DebugPowers = "user.debug.debugpowers";
    }
}
