/*
 * Holds the JSON request fields for fetching one order by order and store id, with an
 * availability-check flag.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public record GetOrderRequest
{
    [JsonPropertyName("check_availability")]
    public bool CheckAvailability { get; set; }

    [JsonPropertyName("order_id")]
    public string? OrderId { get; set; }

    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }
}
