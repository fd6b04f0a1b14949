/*
 * Response to a product list call: a Meta block with counts and valid filters, plus the matching
 * store product summaries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record GetProductListResponse
{
    [JsonPropertyName("meta")]
    public GetProductListResponseMeta? Meta { get; set; }

    [JsonPropertyName("results")]
    public IEnumerable<StoreProductSummaryDTO>? Results { get; set; }
}
