/*
 * Refit client for NDSS data: fetching the product list, setting the NDSS number, and adding a
 * product to the list or removing one from it. Each method POSTs its request object to its route
 * and returns the deserialized response, with an optional CancellationToken.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Ndss;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface INdssApi : IAuthenticatedApi
    {
        [Post("/get-ndss-product-list")]
        Task<GetNdssProductListResponseDTO> GetNdssProductList(GetNdssProductListRequestDTO request, CancellationToken canceller = default);

        [Post("/set-ndss-number")]
        Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller = default);

        [Post("/add-ndss-product-to-list")]
        Task<AddNdssProductToListResponseDTO> AddNdssProductToList(AddNdssProductToListRequestDTO request, CancellationToken canceller = default);

        [Post("/remove-ndss-product-from-list")]
        Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(RemoveNdssProductFromListRequestDTO request, CancellationToken canceller = default);
    }
}
