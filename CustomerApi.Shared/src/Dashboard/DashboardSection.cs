/*
 * Groups dashboard elements into one section of a given kind, with optional extra data.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record DashboardSection
{
    /// <summary>
    /// Starts empty, so a new section serializes content as [] rather than null.
    /// </summary>
    [JsonPropertyName("content")]
    public List<DashboardElement> Content { get; set; } = new ();
    [JsonPropertyName("section_data")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<string, object>? SectionData { get; set; }
    [JsonPropertyName("section_identifier")]
    public string? SectionIdentifier { get; set; }
    [JsonPropertyName("section_kind")]
    public string SectionKind { get; set; }
    /// <summary>
    /// Left out of the JSON when null, unlike SectionIdentifier, which is written as null.
    /// </summary>
    [JsonPropertyName("section_title")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string SectionTitle { get; set; }
}
