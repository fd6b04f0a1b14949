/*
 * Describes one line of a new order: what it is, its tax-inclusive and tax-exclusive unit data,
 * quantity, origin and whether substitution is allowed.
 */
using System.Collections.Generic;
using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class CreateOrderItemDTO
{
    public bool CanSubstitute { get; set; }

    public string Code { get; set; }

    public string For { get; set; }

    public OrderItemKind ItemKind { get; set; }

    public string Name { get; set; }

    public decimal PriceExcludingTax { get; set; }

    public decimal PriceIncludingTax { get; set; }

    public decimal Quantity { get; set; }

    public OrderItemSource Source { get; set; }

    public string SourceIdentifier { get; set; }

    /// <summary>
    /// Starts as an empty dictionary, so an item built in code or read from JSON without this key
    /// never has a null map.
    /// </summary>
    public Dictionary<string, string> Extensions { get; set; } = new();
}
