/*
 * A record for the product_suggestion dashboard element, carrying a fixed element_kind and a
 * suggestion_kind string.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record ProductSuggestionElement(
    ) : DashboardElement
{
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "product_suggestion";

    [JsonPropertyName("suggestion_kind")]
    public string SuggestionKind { get; set; }
}
