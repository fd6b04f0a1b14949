/*
 * Wraps the shared review-list query parameters, starting from a fresh default instance.
 */
using ShoppingApi.Shared.DTO.Product;

namespace BraraRen.DTO.Product;

public record GetProductReviewListRequestDTO
{
    public GetProductReviewListRequestParameters Parameters { get; set; } = new();
}
