/*
 * Declares a Refit HTTP client interface with two POST endpoints, each sending a request DTO and
 * returning its response DTO asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using DebugActions.DTO.Debug;

namespace DebugActions.ApiClient
{
    public interface IDebugActionsApi
    {
        [Post("/get-debug-actions")]
        Task<GetDebugActionsResponseDTO> GetDebugActions(GetDebugActionsRequestDTO request, CancellationToken canceller = default(CancellationToken));
        [Post("/invoke-debug-action")]
        Task<InvokeDebugActionResponseDTO> InvokeDebugAction(InvokeDebugActionRequestDTO request, CancellationToken canceller = default(CancellationToken));
    }
}
