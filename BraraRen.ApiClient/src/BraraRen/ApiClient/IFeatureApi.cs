/*
 * Refit client with one POST under the /actions prefix that fetches feature flags; its
 * CancellationToken has no default, so callers must pass one.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Feature;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IFeatureApi : IAuthenticatedApi
    {
        [Post("/actions/get-feature-flags")]
        Task<GetFeatureFlagsResponseDTO> GetFeatureFlags(GetFeatureFlagsRequestDTO request, CancellationToken canceller);
    }
}
