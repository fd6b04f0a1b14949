/*
 * Describes the delivery attached to an order: what was chosen (code, name, kind, zone), its price
 * with and without tax, where it came from and its current state.
 */
using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class OrderDeliveryDTO
{
    public string Code { get; set; }
    
    public OrderDeliveryKind Kind { get; set; }

    public string Name { get; set; }

    public string OrderDeliveryId { get; set; }

    public decimal PriceExcludingTax { get; set; }

    public decimal PriceIncludingTax { get; set; }

    public OrderDeliverySource Source { get; set; }

    public string SourceIdentifier { get; set; }

    public OrderDeliveryState State { get; set; }

    public OrderDeliveryZone Zone { get; set; }
}
