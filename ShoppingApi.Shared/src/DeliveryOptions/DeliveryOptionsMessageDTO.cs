namespace ShoppingApi.Shared.DTO.DeliveryOptions;

using System.Text.Json.Serialization;

/// <summary>
/// Kind defaults to "warning", so a message built or deserialised without a kind reads as a
/// warning.
/// </summary>
public record DeliveryOptionsMessageDTO
{
    /// <summary>
    /// Gets or inits a value representing a known error kind.
    /// </summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "warning";

    /// <summary>
    /// Message may be null even when Kind is set.
    /// </summary>
    [JsonPropertyName("message")]
    public string? Message { get; set; }
}
