namespace BraraRen.Mobile.Core.Services.Core.AppVersion;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.AppVersion;

/// <summary>
/// Describes a service that can work with app version status requests and responses.
/// </summary>
public interface IAppVersionService
{
    /// <summary>
    /// Gets any cached app startup version status.
    /// </summary>
    /// <returns>The cached startup version status.</returns>
    Task<GetAppVersionStatusResponseDTO> GetCachedAppVersionStatus();

    /// <summary>
    /// Fetches the app version status.
    /// </summary>
    /// <param name="request">The app version status request.</param>
    /// <param name="canceller">A token to cancel the request.</param>
    /// <returns>The app version status response.</returns>
    Task<GetAppVersionStatusResponseDTO> FetchAppVersionStatus(GetAppVersionStatusRequestDTO request, CancellationToken canceller);
}
