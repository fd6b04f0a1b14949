/*
 * Extends the store product summary with a set of detail content entries.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record StoreProductDetailsDTO : StoreProductSummaryDTO
{
    public HashSet<ProductDetailsContentDTO> Details { get; set; }

    public StoreProductDetailsDTO()
    {
        // The set starts empty rather than null, so callers can add entries directly.
        this.Details = new HashSet<ProductDetailsContentDTO>();
    }
}
