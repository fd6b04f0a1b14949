using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

/// <summary>
/// One line of a CrossOrderDTO; the order totals multiply each price by Quantity.
/// </summary>
public record CrossOrderItemDTO
{
    [JsonPropertyName("quantity")]
    public int Quantity { get; set; }

    [JsonPropertyName("price_excluding_tax")]
    public decimal PriceExcludingTax { get; set; }

    [JsonPropertyName("price_including_tax")]
    public decimal PriceIncludingTax { get; set; }
}

/// <summary>
/// Billing or delivery party of a CrossOrderDTO.
/// </summary>
public record CrossOrderConsignmentDTO
{
}

/// <summary>
/// Delivery of a CrossOrderDTO.
/// </summary>
public record CrossOrderDeliveryDTO
{
}

/// <summary>
/// Store of a CrossOrderDTO.
/// </summary>
public record CrossStoreSummaryDTO
{
}
