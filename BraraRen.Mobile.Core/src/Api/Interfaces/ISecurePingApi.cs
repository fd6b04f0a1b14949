/*
 * Refit POST to /ping/secure; unlike IPingApi it extends IAuthenticatedApi and sets no headers
 * itself.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient.Base;
using Refit;

namespace BraraRen.Mobile.Core.Api.Interfaces
{
    public interface ISecurePingApi : IAuthenticatedApi
    {
        [Post("/ping/secure")]
        public Task<PingEndpointResponseDTO> SecurePing(CancellationToken canceller);
    }
}
