/*
 * Refit client for store lookup: suburbs and stores under the /store-lookup prefix, and a single
 * store at /get-store, which sits outside it.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.StoreLookup;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IStoreLookupApi : IAuthenticatedApi
    {
        /// <summary>
        /// GetSuburbs and GetStores have no default CancellationToken, so callers must pass one;
        /// GetStore's token is optional.
        /// </summary>
        [Post("/store-lookup/get-suburbs")]
        Task<GetSuburbsResponseDTO> GetSuburbs(GetSuburbsRequestDTO request, CancellationToken canceller);

        [Post("/store-lookup/get-stores")]
        Task<GetStoresResponseDTO> GetStores(GetStoresRequestDTO request, CancellationToken canceller);

        [Post("/get-store")]
        Task<GetStoreResponseDTO> GetStore(GetStoreRequestDTO request, CancellationToken canceller = default);
    }
}
