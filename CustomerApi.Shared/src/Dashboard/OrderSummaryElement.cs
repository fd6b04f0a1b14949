/*
 * A record for the order_summary dashboard element: string titles, order and store fields mapped
 * to snake_case JSON names, plus a fixed element_kind that the converter uses to pick this type.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record OrderSummaryElement(
    ) : DashboardElement
{
    /// <summary>
    /// Getter-only, so it is written out, but any value in incoming JSON is not stored.
    /// </summary>
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "order_summary";

    [JsonPropertyName("element_subtitle")]
    public string ElementSubtitle { get; set; }

    [JsonPropertyName("element_title")]
    public string ElementTitle { get; set; }

    [JsonPropertyName("order_id")]
    public string OrderId { get; set; }

    [JsonPropertyName("order_status")]
    public string OrderStatus { get; set; }

    [JsonPropertyName("order_status_label")]
    public string OrderStatusLabel { get; set; }

    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }
}
