/*
 * Gathers what is needed to place an order: billing and shipping consignments, items, payment,
 * delivery choice, loyalty settings, store and source, and the requesting client's IP details.
 * WithRequestIpAddress and WithRequestIpCountry assign their field on this same instance and
 * return it, so both can be chained onto an existing request.
 */
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.Enum;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public class CreateOrderRequestDTO
{
    public CreateOrderConsignmentDTO BillTo { get; set; }

    /// <summary>
    /// Only this property has a fixed JSON name; the rest follow whatever naming policy the
    /// serializer options apply.
    /// </summary>
    [JsonPropertyName("cart_id")]
    public string CartId { get; set; }

    public bool Contact { get; set; }

    public string CustomerId { get; set; }

    public OrderDeliveryKind DeliveryKind { get; set; }

    public OrderDeliveryZone DeliveryZone { get; set; }

    public DeliveryOptionDTO DeliveryOption { get; set; }

    public string Loyalty { get; set; }

    public bool BurnLoyaltyPoints { get; set; }

    public string Message { get; set; }

    public string OrderId { get; set; }

    public CreateOrderPaymentDTO Payment { get; set; }

    public string RequestIpAddress { get; set; }

    public string RequestIpCountry { get; set; }

    public CreateOrderConsignmentDTO ShipTo { get; set; }

    public string StoreId { get; set; }

    public string Source { get; set; }

    /// <summary>
    /// Starts empty, so code looping over items works when the JSON omits the key.
    /// </summary>
    public List<CreateOrderItemDTO> Items { get; set; } = new();

    /// <summary>
    /// Mutates this instance rather than copying it, so every reference to the request sees the new
    /// address.
    /// </summary>
    public CreateOrderRequestDTO WithRequestIpAddress(string ipAddress)
    {
        RequestIpAddress = ipAddress;
        return this;
    }

    public CreateOrderRequestDTO WithRequestIpCountry(string ipCountry)
    {
        RequestIpCountry = ipCountry;
        return this;
    }
}
