/*
 * Refit client with a single POST that fetches dynamic values and returns the deserialized
 * response DTO; the CancellationToken is optional.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.DynamicValue;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IDynamicValueApi : IAuthenticatedApi
    {
        [Post("/get-dynamic-values")]
        Task<GetDynamicValuesResponseDTO> GetDynamicValues(GetDynamicValuesRequestDTO request, CancellationToken canceller = default);
    }
}
