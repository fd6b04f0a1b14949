namespace BraraRen.Mobile.Core.Services.ActiveScriptList;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.ActiveScriptList;

/// <summary>
/// Describes the active script list service.
/// </summary>
public interface IActiveScriptListService
{
    #region API

    /// <summary>
    /// Fetches an asl summary from the server.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<GetAslsSummaryResponseDTO> FetchAslsSummary(GetAslsSummaryRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Gets a cached asl summary.
    /// </summary>
    /// <returns>The cached response (which might be empty).</returns>
    Task<GetAslsSummaryResponseDTO> GetCachedAslsSummary();

    /// <summary>
    /// Activates an asl.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<ActivateAslResponseDTO> ActivateAsl(ActivateAslRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Gets an asl.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<GetAslResponseDTO> GetAsl(GetAslRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Requests asl activation.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<RequestAslActivationResponseDTO> RequestAslActivation(RequestAslActivationRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Sets in-store consent status for an asl.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<SetAslConsentStatusResponseDTO> SetAslConsentStatus(SetAslConsentStatusRequestDTO request, CancellationToken canceller);

    /// <summary>
    /// Sets the visibility of scripts in an active scripts list.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<SetAslScriptVisibilityResponseDTO> SetAslScriptVisibility(SetAslScriptVisibilityRequestDTO request, CancellationToken canceller);

    /// <summary>
    /// Cancels an activation request for an asl.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<CancelAslActivationRequestResponseDTO> CancelAslActivationRequest(CancelAslActivationRequestRequestDTO request, CancellationToken canceller = default);

    /// <summary>
    /// Deactivates an asl.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The response.</returns>
    Task<DeactivateAslResponseDTO> DeactivateAsl(DeactivateAslRequestDTO request, CancellationToken canceller = default);
    #endregion

    #region Cache

    /// <summary>
    /// Gets a cached asl by id.
    /// </summary>
    /// <param name="aslId">The id of the asl.</param>
    /// <returns>The asl summary, or null.</returns>
    Task<GetAslResponseDTO> GetCachedAsl(string aslId);
    #endregion
}
