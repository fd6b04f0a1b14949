/*
 * Declares a Refit client for NDSS endpoints: reading a product list, setting an NDSS number, and
 * adding or removing list products. Each call posts its DTO as the body and returns the
 * deserialized reply.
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
        [Post("/GetNdssProductList")]
        Task<GetNdssProductListResponseDTO> GetNdssProductList(
            [Body] GetNdssProductListRequestDTO request, CancellationToken canceller);
        [Post("/SetNdssNumber")]
        Task<SetNdssNumberResponseDTO> SetNdssNumber(
            [Body] SetNdssNumberRequestDTO request, CancellationToken canceller);
        /// <summary>
        /// Add and remove are separate POST calls that each change the list on the server, so fetch
        /// the list again to see the result.
        /// </summary>
        [Post("/AddNdssProductToList")]
        Task<AddNdssProductToListResponseDTO> AddNdssProductToList(
            [Body] AddNdssProductToListRequestDTO request, CancellationToken canceller);
        [Post("/RemoveNdssProductFromList")]
        Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(
            [Body] RemoveNdssProductFromListRequestDTO request, CancellationToken canceller);
    }
}
