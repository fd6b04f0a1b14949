/*
 * Order record serialized with snake_case JSON names; the two item totals have no setter and are
 * recomputed from Items on every read, so they follow the list's current contents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record CrossOrderDTO
{
    [JsonPropertyName("order_number")]
    public string? OrderNumber { get; set; }

    [JsonPropertyName("state")]
    public string? State { get; set; }

    [JsonPropertyName("total")]
    public decimal Total { get; set; }

    [JsonPropertyName("delivery_method")]
    public string? DeliveryMethod { get; set; }

    [JsonPropertyName("billing_consignment")]
    public CrossOrderConsignmentDTO? BillingConsignment { get; set; }

    [JsonPropertyName("delivery_consignment")]
    public CrossOrderConsignmentDTO? DeliveryConsignment { get; set; }

    [JsonPropertyName("items")]
    public List<CrossOrderItemDTO>? Items { get; set; } = new();

    [JsonPropertyName("order_items_total_excluding_tax")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? OrderItemsTotalExcludingTax => Items?.Sum(i => i.PriceExcludingTax * i.Quantity);

    [JsonPropertyName("order_items_total_including_tax")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? OrderItemsTotalIncludingTax => Items?.Sum(i => i.PriceIncludingTax * i.Quantity);

    [JsonPropertyName("delivery")]
    public CrossOrderDeliveryDTO? Delivery { get; set; }

    [JsonPropertyName("store")]
    public CrossStoreSummaryDTO? Store { get; set; }
}
