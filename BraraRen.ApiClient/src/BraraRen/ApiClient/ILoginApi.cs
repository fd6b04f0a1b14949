/*
 * Declares a Refit client with one POST endpoint that continues an external authentication,
 * sending the request DTO as the JSON body.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient.Base;
using BraraRen.DTO.User;
using Refit;

namespace BraraRen.ApiClient
{
    public interface ILoginApi : IAuthenticatedApi
    {
        [Post("/ContinueExternalAuthentication")]
        Task<ContinueExternalAuthenticationResponseDTO> ContinueExternalAuthentication(
            [Body] ContinueExternalAuthenticationRequestDTO request, CancellationToken canceller);
        
    }
}
