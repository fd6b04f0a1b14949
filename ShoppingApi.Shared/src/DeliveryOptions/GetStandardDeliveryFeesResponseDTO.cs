/*
 * Wraps the fee object under one JSON key and initialises it, so a fresh instance does not hold
 * null.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.DeliveryOptions;

public record GetStandardDeliveryFeesResponseDTO
{
    [JsonPropertyName("delivery_fees")]
    public DeliveryFeesDTO DeliveryFees { get; set; }
        = new DeliveryFeesDTO();
}
