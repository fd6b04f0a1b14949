/*
 * Metadata for a product list response: the filter values that are valid, the request parameters
 * echoed back, and two result counts.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Product;

public record GetProductListResponseMeta
{
    [JsonPropertyName("valid_list_filters")]
    public GetProductListResponseMetaListFilters? ValidGetProductListFilters { get; set; }

    /// <summary>
    /// Reuses the request parameter type, so the same JSON names and null-omission rules apply
    /// here.
    /// </summary>
    [JsonPropertyName("request_parameters")]
    public GetProductListRequestParameters? Parameters { get; set; }

    [JsonPropertyName("results_count")]
    public int ResultsCount { get; set; }

    [JsonPropertyName("results_total")]
    public int ResultsTotal { get; set; }
}
