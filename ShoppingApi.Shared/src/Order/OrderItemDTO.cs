/*
 * Describes an item of an existing order. Unlike CreateOrderItemDTO, kind and source are plain
 * strings and both prices are nullable, so an item may carry no price.
 */
#nullable enable

using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class OrderItemDTO
{
    public string Kind { get; set; }

    public string Name { get; set; }

    public string OrderItemId { get; set; }

    public decimal? PriceExcludingTax { get; set; }

    public decimal? PriceIncludingTax { get; set; }

    public decimal Quantity { get; set; }

    public string Source { get; set; }

    public string SourceIdentifier { get; set; }
}
