/*
 * Carries the JSON body that sets an order's consignment, naming the order and store and giving
 * the consignment kind as plain text.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public record SetOrderConsignmentRequest
{
    [JsonPropertyName("consignment")]
    public OrderConsignment? Consignment { get; set; }

    [JsonPropertyName("consignment_kind")]
    public string? ConsignmentKind { get; set; }

    [JsonPropertyName("order_id")]
    public string? OrderId { get; set; }

    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }
}
