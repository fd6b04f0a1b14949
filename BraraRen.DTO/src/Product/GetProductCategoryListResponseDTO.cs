/*
 * Carries a list of product categories with response metadata; Results starts empty and stays
 * settable, so the analyzer warning is suppressed.
 */
using ShoppingApi.Shared.DTO.Product;
using System.Collections.Generic;

namespace BraraRen.DTO.Product;

#pragma warning disable CA2227 // Collection properties should be read only
public record GetProductCategoryListResponseDTO
{
    public GetProductCategoryListResponseMeta Meta { get; set; }

    public List<ProductCategoryDTO> Results { get; set; } = new();
}
#pragma warning restore CA2227
