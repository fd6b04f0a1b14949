/*
 * Shapes the JSON reply to an order action, in which the optional parts drop out of the output
 * when they are null.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public record PerformOrderActionResponse
{
    [JsonPropertyName("error")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public PerformOrderActionResponseError? Error { get; set; }

    [JsonPropertyName("meta")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public PerformOrderActionResponseMeta? Meta { get; set; }

    [JsonPropertyName("order")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Order? Order { get; set; }

    [JsonPropertyName("order_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? OrderId { get; set; }

    /// <summary>
    /// Lacks the null-ignore condition, so a missing store id is written as an explicit null.
    /// </summary>
    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }

    /// <summary>
    /// Always written, and false unless set.
    /// </summary>
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}
