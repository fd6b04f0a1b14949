/*
 * Holds the URLs of an offer's images in four shapes for JSON exchange, each under a snake_case
 * name and left out of output when null.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record OfferImage
{
    /// <summary>
    /// Sets a default thumbnail, so JSON read without the thumbnail key keeps it, and only an
    /// explicit null drops that field from output.
    /// </summary>
    public OfferImage()
    {
        ThumbnailUrl = "https://cdn.rewards.example/assets/rewards-card-icon.png";
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("offer_image_landscape_url")]
    public string LandscapeUrl { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("offer_image_portrait_url")]
    public string PortraitUrl { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("offer_image_square_url")]
    public string SquareUrl { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("offer_image_thumbnail_url")]
    public string ThumbnailUrl { get; set; }
}
