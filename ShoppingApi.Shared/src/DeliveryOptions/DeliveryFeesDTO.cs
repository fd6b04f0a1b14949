/*
 * Maps the delivery fee JSON object onto nullable decimals, so an absent or null fee stays null
 * rather than reading as zero.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.DeliveryOptions;

public class DeliveryFeesDTO
{
    [JsonPropertyName("standard_delivery_free_threshold")]
    public decimal? StandardDeliveryFreeThreshold { get; set; }

    [JsonPropertyName("fast_delivery")]
    public decimal? FastDelivery { get; set; }

    [JsonPropertyName("fast_delivery_free_threshold")]
    public decimal? FastDeliveryFreeThreshold { get; set; }

    /// <summary>
    /// Starts empty, so a payload missing this key yields an empty map, not null.
    /// </summary>
    [JsonPropertyName("standard_delivery_by_zone")]
    public Dictionary<string, decimal?> StandardDeliveryByZone { get; set; }
        = new Dictionary<string, decimal?>();
}
