using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record MarketingContentImageOnlyElement(
    ) : DashboardElement
{
    [JsonPropertyName("action_kind")]
    public string ActionKind { get; set; }

    [JsonPropertyName("action_parameter")]
    public string ActionParameter { get; set; }

    [JsonPropertyName("element_kind")]
    public override string ElementKind => "marketing_content_image_only";

    [JsonPropertyName("image_height")]
    public double ImageHeight { get; set; }

    /// <summary>
    /// This is computed on write and never read back. For example, 1200 wide by 600 high gives 2,
    /// and zero height gives infinity, written as the string "Infinity" rather than an exception.
    /// </summary>
    [JsonPropertyName("image_ratio")]
    [JsonNumberHandling(JsonNumberHandling.AllowNamedFloatingPointLiterals)]
    public double ImageRatio => ImageWidth / ImageHeight;

    [JsonPropertyName("image_url")]
    public string ImageUrl { get; set; }

    [JsonPropertyName("image_width")]
    public double ImageWidth { get; set; }
}
