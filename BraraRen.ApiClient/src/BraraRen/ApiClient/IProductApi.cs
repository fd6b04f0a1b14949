/*
 * Refit client for the product catalogue: the product list, one product's detail, the category
 * list and product reviews. Each method POSTs its request DTO as the body to its route and returns
 * the deserialized response, with an optional CancellationToken.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Product;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IProductApi : IAuthenticatedApi
    {
        [Post("/get-product-list")]
        Task<GetProductListResponseDTO> GetProductList(GetProductListRequestDTO request, CancellationToken canceller = default);

        [Post("/get-product-detail")]
        Task<GetProductDetailResponseDTO> GetProductDetail(GetProductDetailRequestDTO request, CancellationToken canceller = default);

        [Post("/get-product-category-list")]
        Task<GetProductCategoryListResponseDTO> GetProductCategoryList(GetProductCategoryListRequestDTO request, CancellationToken canceller = default);

        [Post("/get-product-review-list")]
        Task<GetProductReviewListResponseDTO> GetProductReviewList(GetProductReviewListRequestDTO request, CancellationToken canceller = default);
    }
}
