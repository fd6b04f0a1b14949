/*
 * Refit client with one POST under the /actions prefix that continues an external authentication
 * and adds a static _t header.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.User;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface ILoginApi : IAuthenticatedApi
    {
        /// <summary>
        /// Static header sent only with this request, with the value true.
        /// </summary>
        [Headers("_t: true")]
        [Post("/actions/continue-external-authentication")]
        Task<ContinueExternalAuthenticationResponseDTO> ContinueExternalAuthentication(ContinueExternalAuthenticationRequestDTO request, CancellationToken canceller = default);
    }
}
