/*
 * Refit contract that posts an app-version status request and returns the status response; it is
 * declared outside any namespace.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.AppVersion;
using Refit;

public interface IAppVersionApi
{
    [Post("/app-version/get-app-version-status")]
    Task<GetAppVersionStatusResponseDTO> GetAppVersionStatus(GetAppVersionStatusRequestDTO request,
        CancellationToken canceller = default);
}
