/*
 * Base record for dashboard elements; subclasses fix ElementKind by overriding it.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;
public record DashboardElement
{
    [JsonPropertyName("element_identifier")]
    public string ElementIdentifier { get; set; }
    [JsonPropertyName("element_kind")]
    public virtual string ElementKind { get; set; }
    /// <summary>
    /// Catches unmatched JSON properties, such as kind-specific fields, and writes them back when
    /// serializing.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extensions { get; set; }
}
