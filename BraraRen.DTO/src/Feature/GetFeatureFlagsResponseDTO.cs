/*
 * Feature flags keyed by string, in a map that starts empty rather than null.
 */
using System.Collections.Generic;
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Feature
{
    public class GetFeatureFlagsResponseDTO
    {
        public Dictionary<string,FeatureInfo> FeatureFlags { get; set; } = new Dictionary<string, FeatureInfo>();
    }
}
