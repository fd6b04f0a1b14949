/*
 * Describes one group of suggested products with its kind, name and preferred styles for the
 * products and for the result list.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record ProductSuggestionsDTO
{
    [JsonPropertyName("preferred_product_style")]
    public string PreferredProductStyle { get; set; }

    [JsonPropertyName("preferred_results_style")]
    public string PreferredResultsStyle { get; set; }

    /// <summary>
    /// Record equality compares this set by reference, so two groups holding equal items in
    /// separate sets still count as distinct inside the response's Results set.
    /// </summary>
    [JsonPropertyName("products")]
    public HashSet<StoreProductSummaryDTO> Products { get; set; } = new();

    [JsonPropertyName("suggestion_kind")]
    public string SuggestionKind { get; set; }

    [JsonPropertyName("suggestion_name")]
    public string SuggestionName { get; set; }
}
