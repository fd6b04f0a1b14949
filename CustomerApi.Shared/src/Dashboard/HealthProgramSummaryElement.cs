/*
 * A record for the health_program_summary dashboard element, with string identifiers and titles
 * plus a summary item kept as raw JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record HealthProgramSummaryElement(
    ) : DashboardElement
{
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "health_program_summary";

    [JsonPropertyName("element_title")]
    public string ElementTitle { get; set; }

    [JsonPropertyName("element_subtitle")]
    public string ElementSubtitle { get; set; }

    [JsonPropertyName("instance_id")]
    public string InstanceId { get; set; }

    [JsonPropertyName("invitation_id")]
    public string InvitationId { get; set; }

    /// <summary>
    /// A JsonElement keeps the summary item's JSON of any shape without binding it to a typed
    /// model; a missing property leaves the default JsonElement.
    /// </summary>
    [JsonPropertyName("summary_item")]
    public JsonElement SummaryItem { get; set; }
}
