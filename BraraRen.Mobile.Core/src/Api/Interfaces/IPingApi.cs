/*
 * Refit POST to /ping that returns a PingEndpointResponseDTO; the token lets callers cancel the
 * request.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient.Base;
using Refit;

namespace BraraRen.Mobile.Core.Api.Interfaces
{
    public interface IPingApi : IApi
    {
        [Headers(HeaderValues.CONTENT_TYPE_APPLICATION_JSON)]
        [Post("/ping")]
        public Task<PingEndpointResponseDTO> Ping(CancellationToken canceller);
    }
}
