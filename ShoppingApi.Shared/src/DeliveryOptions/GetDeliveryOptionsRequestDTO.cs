namespace ShoppingApi.Shared.DTO.DeliveryOptions;

using System.Text.Json.Serialization;

using ShoppingApi.Shared.DTO.Order;

/// <summary>
/// Request body for the delivery-options lookup. Every member is nullable and nothing here checks
/// that one of OrderId or DeliveryConsignment is set, so a request with all four left out still
/// deserialises.
/// </summary>
public record GetDeliveryOptionsRequestDTO
{
    /// <summary>
    /// Gets or inits a value representing a known order id from which to use composite data for calculating delivery
    /// options.
    /// </summary>
    /// <remarks>
    /// Marked as optional because <see cref="DeliveryConsignment"/> can alternatively be set.
    /// </remarks>
    [JsonPropertyName("order_id")]
    public string? OrderId { get; set; }

    /// <summary>
    /// Gets or inits a value representing a known store id to use for getting the physical store zone from order lines.
    /// </summary>
    /// <remarks>
    /// Knowing the store zone is required when the delivery is of types C&C, Local Delivery, or Order Pickup.
    /// </remarks>
    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }

    /// <summary>
    /// Gets or inits a value representing an address to use for calculating the delivery options.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is used when there is not yet an order to work from. Usually to determine the delivery possibilities and
    /// costs for a user selected address.
    /// </para>
    /// <para>Marked as optional because an <see cref="OrderId"/> can be provided instead.</para>
    /// </remarks>
    [JsonPropertyName("delivery_consignment")]
    public AddressOnlyDTO? DeliveryConsignment { get; set; }

    /// <summary>
    /// Gets or inits a value representing a known delivery zone to use for calculating the delivery options.
    /// </summary>
    [JsonPropertyName("delivery_zone")]
    public string? KnownDeliveryZone { get; set; }

    /// <summary>
    /// Lets callers unpack the request as var (orderId, storeId, consignment, zone) = request.
    /// Adding or reordering a property means updating this signature and every deconstructing
    /// caller together.
    /// </summary>
    public void Deconstruct(out string? orderId, out string? storeId, out AddressOnlyDTO? deliveryConsignment, out string? knownDeliveryZone)
    {
        orderId = OrderId;
        storeId = StoreId;
        deliveryConsignment = DeliveryConsignment;
        knownDeliveryZone = KnownDeliveryZone;
    }
}
