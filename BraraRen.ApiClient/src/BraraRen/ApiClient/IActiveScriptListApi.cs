/*
 * Declares a Refit client for the active script list endpoints: summary, fetching one list,
 * activation requests and their cancellation, activation and deactivation, consent status and
 * script visibility. Each method POSTs its request object as the body to a fixed route and returns
 * the reply deserialized into the matching response DTO. Each call takes an optional
 * CancellationToken that Refit passes to the HTTP request.
 */
using BraraRen.DTO.ActiveScriptList;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Interface-level header, so it is sent on all eight calls; its value names the Bearer scheme
    /// with no token written here.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IActiveScriptListApi
    {
        [Post("/get-asls-summary")]
        Task<GetAslsSummaryResponseDTO> GetAslsSummary(GetAslsSummaryRequestDTO request, CancellationToken canceller = default);

        [Post("/activate-asl")]
        Task<ActivateAslResponseDTO> ActivateAsl(ActivateAslRequestDTO request, CancellationToken canceller = default);

        [Post("/get-asl")]
        Task<GetAslResponseDTO> GetAsl(GetAslRequestDTO request, CancellationToken canceller = default);

        [Post("/request-asl-activation")]
        Task<RequestAslActivationResponseDTO> RequestAslActivation(RequestAslActivationRequestDTO request, CancellationToken canceller = default);

        [Post("/set-asl-consent-status")]
        Task<SetAslConsentStatusResponseDTO> SetAslConsentStatus(SetAslConsentStatusRequestDTO request, CancellationToken canceller = default);

        [Post("/set-asl-script-visibility")]
        Task<SetAslScriptVisibilityResponseDTO> SetAslScriptVisibility(SetAslScriptVisibilityRequestDTO request, CancellationToken canceller = default);

        [Post("/cancel-asl-activation-request")]
        Task<CancelAslActivationRequestResponseDTO> CancelAslActivationRequest(CancelAslActivationRequestRequestDTO request, CancellationToken canceller = default);

        [Post("/deactivate-asl")]
        Task<DeactivateAslResponseDTO> DeactivateAsl(DeactivateAslRequestDTO request, CancellationToken canceller = default);
    }
}
