/*
 * A record for the asl_summary dashboard element: plain string fields, each mapped to a snake_case
 * JSON name, plus an element_kind value fixed to the key the converter switches on.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record AslSummaryElement(
    ) : DashboardElement
{
    /// <summary>
    /// Getter-only, so it is written out, but any value in incoming JSON is not stored; the type
    /// alone decides it.
    /// </summary>
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "asl_summary";

    [JsonPropertyName("element_title")]
    public string ElementTitle { get; set; }

    [JsonPropertyName("element_subtitle")]
    public string ElementSubtitle { get; set; }

    [JsonPropertyName("stable_identifier")]
    public string StableIdentifier { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; }

    [JsonPropertyName("patient_name")]
    public string PatientName { get; set; }

    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }
}
