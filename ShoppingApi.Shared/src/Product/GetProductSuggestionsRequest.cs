/*
 * Carries the inputs of a product-suggestion query as JSON, with snake_case names fixed by
 * attributes; the same record is nested back into the response metadata.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record GetProductSuggestionsRequest
{
    [JsonPropertyName("app_identifier")] public string AppIdentifier { get; set; }

    [JsonPropertyName("user_account_identifier")]
    public string UserAccountIdentifier { get; set; }

    [JsonPropertyName("device_identifier")]
    public string DeviceIdentifier { get; set; }

    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }

    /// <summary>
    /// Deserializing into a HashSet drops repeated IDs, compared ordinally and case-sensitively;
    /// with no initializer this stays null when the field is absent.
    /// </summary>
    [JsonPropertyName("product_ids")]
    public HashSet<string> ProductIds { get; set; }

    [JsonPropertyName("suggestion_kind")]
    public string SuggestionKind { get; set; }

    [JsonPropertyName("suggestion_kinds")]
    public HashSet<string> SuggestionKinds { get; set; }

    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("store_id_source")]
    public string StoreIdSource { get; set; }
}
