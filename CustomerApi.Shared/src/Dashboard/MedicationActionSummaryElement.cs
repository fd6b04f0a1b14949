/*
 * Defines a dashboard element that describes a medication action tied to a store, and serializes
 * it to JSON under snake_case property names.
 */
namespace CustomerApi.Shared.Dashboard;

using System.Text.Json.Serialization;

public record MedicationActionSummaryElement : DashboardElement
{
    [JsonPropertyName("action_kind")]
    public string ActionKind { get; set; }

    [JsonPropertyName("action_sentiment")]
    public string ActionSentiment { get; set; }

    /// <summary>
    /// This property is get-only and fixed, so every serialized instance carries this kind string,
    /// and System.Text.Json does not set it when reading input.
    /// </summary>
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "medication_action_summary";

    [JsonPropertyName("element_subtitle")]
    public string ElementSubtitle { get; set; }

    [JsonPropertyName("element_title")]
    public string ElementTitle { get; set; }

    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }
}
