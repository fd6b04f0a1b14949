/*
 * Wraps the suggestion groups together with metadata that holds a copy of the request record.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record GetProductSuggestionsResponse
{
    [JsonPropertyName("meta")] public GetProductSuggestionsResponseMeta Meta { get; set; }

    /// <summary>
    /// Starts as an empty set rather than null when the JSON omits results.
    /// </summary>
    [JsonPropertyName("results")]
    public HashSet<ProductSuggestionsDTO> Results { get; set; } = new();
}
