/*
 * Carries product reviews with response metadata; Results starts as an empty list, while Meta is
 * left unset until assigned.
 */
using ShoppingApi.Shared.DTO.Product;
using System.Collections.Generic;

namespace BraraRen.DTO.Product;

#pragma warning disable CA2227 // Collection properties should be read only
public record GetProductReviewListResponseDTO
{
    public GetProductReviewListResponseMeta Meta { get; set; }

    public List<ProductReviewDTO> Results { get; set; } = new();
}
#pragma warning restore CA2227 // Collection properties should be read only
