namespace BraraRen.Mobile.Core.Services.Core.Feature.FeatureFetcher;

using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Feature;

/// <summary>
/// Describes a service which can fetch feature information.
/// </summary>
public interface IFeatureFetcher
{
    /// <summary>
    /// Fetches information about supported features.
    /// </summary>
    /// <returns>Feature information.</returns>
    Task<Dictionary<string, FeatureInfo>> FetchUserFeatures();
}
