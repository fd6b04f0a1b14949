namespace ShoppingApi.Shared.DTO.DeliveryOptions;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// Both lists start empty rather than null, so a response with no options or messages serialises as
/// [] and callers can add to or loop over them without a null check.
/// </summary>
public record GetDeliveryOptionsResponseDTO
{
    /// <summary>
    /// Gets or inits a value representing the delivery options for an order.
    /// </summary>
    [JsonPropertyName("delivery_options")]
    public List<DeliveryOptionDTO> DeliveryOptions { get; set; } = new();

    /// <summary>
    /// Gets or inits a value representing a collection of possible delivery options messages.
    /// </summary>
    [JsonPropertyName("messages")]
    public List<DeliveryOptionsMessageDTO> Messages { get; set; } = new();
}
