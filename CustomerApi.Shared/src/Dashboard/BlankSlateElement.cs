/*
 * Describes a dashboard element for when there is nothing else to list: text, colours, an icon URL
 * and an optional action, all nullable strings serialized under snake_case JSON names.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record BlankSlateElement : DashboardElement
{
    [JsonPropertyName("action_kind")]
    public string? ActionKind { get; set; }
    [JsonPropertyName("action_parameter")]
    public string? ActionParameter { get; set; }
    [JsonPropertyName("content")]
    public string? Content { get; set; }
    [JsonPropertyName("element_background_color")]
    public string? ElementBackgroundColor { get; set; }
    [JsonPropertyName("element_foreground_color")]
    public string? ElementForegroundColor { get; set; }
    [JsonPropertyName("element_icon_url")]
    public string? ElementIconUrl { get; set; }
    /// <summary>
    /// Getter-only override, so element_kind reads blank_slate even through a DashboardElement
    /// reference.
    /// </summary>
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "blank_slate";
    [JsonPropertyName("element_subtitle")]
    public string? ElementSubtitle { get; set; }
    [JsonPropertyName("element_title")]
    public string? ElementTitle { get; set; }
}
