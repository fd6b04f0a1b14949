/*
 * Refit client that fetches new feature sets and marks one as seen.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.NewFeatures;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface INewFeaturesApi : IAuthenticatedApi
    {
        [Post("/get-new-feature-sets")]
        Task<GetNewFeatureSetsResponseDTO> GetNewFeatureSets(GetNewFeatureSetsRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// Marking a set as seen returns the same GetNewFeatureSetsResponseDTO as the fetch call,
        /// so its reply is read with that type.
        /// </summary>
        [Post("/set-seen-feature-set")]
        Task<GetNewFeatureSetsResponseDTO> SetSeenFeatureSet(SetSeenFeatureSetRequestDTO request, CancellationToken canceller = default);
    }
}
