/*
 * Describes an existing order: its consignments and items, a single delivery, state and source,
 * store contact details, and any rewards data. Both lists start empty, so a missing JSON key never
 * leaves them null.
 */
using System.Collections.Generic;
using ShoppingApi.Shared.Enum;

namespace ShoppingApi.Shared.DTO.Order;

public class OrderDTO
{
    public List<OrderConsignmentDTO> Consignments { get; set; } = new();

    public OrderDeliveryDTO Delivery { get; set; }

    public string OrderId { get; set; }

    public OrderSource Source { get; set; }

    public string SourceIdentifier { get; set; }

    public OrderState State { get; set; }

    public string StoreEmail { get; set; }

    public string StoreId { get; set; }

    public string StoreName { get; set; }

    public string StorePhone { get; set; }

    public List<OrderItemDTO> Items { get; set; } = new();

    public RewardsDataDTO RewardsData { get; set; }
}
