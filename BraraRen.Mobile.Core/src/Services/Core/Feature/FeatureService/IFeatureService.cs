namespace BraraRen.Mobile.Core.Services.Core.Feature.FeatureService;

using System.Threading.Tasks;
using BraraRen.DTO.Feature;

/// <summary>
/// Describes a service which can determine whether a feature is supported, and get additional info.
/// </summary>
public interface IFeatureService
{
    /// <summary>
    /// Determines whether a feature is supported.
    /// </summary>
    /// <param name="feature">The feature name.</param>
    /// <returns>Whether the feature is supported.</returns>
    Task<bool> HasFeature(string feature);

    /// <summary>
    /// Retrieves the info for a feature.
    /// </summary>
    /// <param name="feature">The feature name.</param>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <returns>The extra info for the feature (Null if not supported).</returns>
    Task<FeatureInfo<T>?> GetFeatureInfo<T>(string feature);
}

/// <summary>
/// Feature flag names passed to IFeatureService; the values must match the server's keys exactly.
/// </summary>
public static class KnownFlag
{
    /// <summary>
    /// The flag which determines whether this store supports ASLs.
    /// </summary>
    public const string UserAsl = "user.asl";
}
