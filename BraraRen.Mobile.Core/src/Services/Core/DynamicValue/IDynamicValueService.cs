namespace BraraRen.Mobile.Core.Services.Core.DynamicValue;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.DynamicValue;
using BraraRen.Mobile.Core.Services.Core.Cache;

/// <summary>
/// Server-provided key/value settings, fetched and cached through ICache and also held in memory
/// for synchronous reads.
/// </summary>
public interface IDynamicValueService
{
    #region Fetchers

    /// <summary>
    /// Get all the dynamic values and caches them using <see cref="ICache" />
    /// </summary>
    /// <returns>All the dynamic values</returns>
    Task<GetDynamicValuesResponseDTO> FetchDynamicValues(CancellationToken canceller = default);

    #endregion

    #region Useful methods

    /// <summary>
    /// Returns all the dynamic values (which are synced on app load, or logged out state change)
    /// </summary>
    /// <returns>Cached dynamic values</returns>
    Task<GetDynamicValuesResponseDTO> GetCachedDynamicValues();

    /// <summary>
    /// Returns a single cached dynamic value by key.
    /// </summary>
    /// <returns>The cached dynamic value</returns>
    Task<string?> GetCachedDynamicValue(string key);

    /// <summary>
    /// Gets the in memory value for keys out of cache <see cref="ICache" />
    /// </summary>
    /// <param name="key">The key</param>
    /// <returns>The cached string</returns>
    string? GetInMemoryValue(string key);

    #endregion
}
