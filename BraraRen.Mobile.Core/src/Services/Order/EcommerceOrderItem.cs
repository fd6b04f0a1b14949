/*
 * Wraps a shopping-API order item as a product line, turning its raw JSON Data into store product
 * details and exposing a purchase limit and a qualified identifier through two interfaces.
 */
using BraraRen.DTO.Markers;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.Mobile.Core.Services.Order;

/// <summary>
/// An entity to represent order line items on to a cart/order.
/// </summary> 
public record class EcommerceOrderItem : ShoppingApi.Shared.DTO.Order.OrderItem, IProcurable, IMaxPurchaseQuantity
{
    [JsonPropertyName("data")]
    public StoreProductDetailsDTO Data { get; set; }
    public EcommerceOrderItem(OrderItem other)
        : base(other)
    {
        this.Data = other.Data?.Deserialize<StoreProductDetailsDTO>();
    }

    /// <summary>
    /// Falls back to a limit of 1 when Data is missing.
    /// </summary>
    int IMaxPurchaseQuantity.MaxPurchaseQuantity => Data?.MaxPurchaseQuantity ?? 1;

    string IProcurable.QualifiedIdentifier => $"{Source}.{SourceIdentifier}";

    [JsonIgnore]
    public OrderItemKind Kind => OrderItemKind.Product;
}
