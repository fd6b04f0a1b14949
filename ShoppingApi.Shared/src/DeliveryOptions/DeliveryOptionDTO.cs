/*
 * Describes one delivery option as it travels in JSON. The attributes fix the snake_case names, so
 * renaming a C# property leaves the wire format unchanged.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.DeliveryOptions;

public record DeliveryOptionDTO
{
    [JsonPropertyName("available")]
    public bool Available { get; set; }

    [JsonPropertyName("kind")]
    public string? Kind { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("identifier")]
    public string? Identifier { get; set; }

    [JsonPropertyName("subtitle")]
    public string? Subtitle { get; set; }

    [JsonPropertyName("unavailable_code")]
    public string? UnavailableCode { get; set; }

    [JsonPropertyName("unavailable_reason")]
    public string? UnavailableReason { get; set; }

    /// <summary>
    /// Null means no price was sent, which is not the same as a price of zero.
    /// </summary>
    [JsonPropertyName("price")]
    public decimal? Price { get; set; }

    [JsonPropertyName("free_delivery_threshold")]
    public decimal? FreeDeliveryThreshold { get; set; }

    [JsonPropertyName("override_short_title")]
    public string? OverrideShortTitle { get; set; }

    /// <summary>
    /// Starts empty rather than null. Record equality still compares this list by reference, not by
    /// its contents.
    /// </summary>
    [JsonPropertyName("messages")]
    public List<DeliveryOptionsMessageDTO> Messages { get; set; }
        = new List<DeliveryOptionsMessageDTO>();
}
