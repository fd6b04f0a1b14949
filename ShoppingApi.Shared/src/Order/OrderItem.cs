using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

/// <summary>
/// One line of an order. Source names what is ordered ("ecommerce", "ndss", "paper_script", ...),
/// SourceIdentifier which one of it; Data carries the source's own details as raw JSON, for records
/// derived from this one to read.
/// </summary>
public record OrderItem
{
    [JsonPropertyName("kind")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Kind { get; set; }

    [JsonPropertyName("name")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Name { get; set; }

    [JsonPropertyName("source")]
    public string Source { get; set; }

    [JsonPropertyName("source_identifier")]
    public string SourceIdentifier { get; set; }

    [JsonPropertyName("quantity")]
    public int Quantity { get; set; }

    [JsonPropertyName("price_excluding_tax")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? PriceExcludingTax { get; set; }

    [JsonPropertyName("price_including_tax")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public decimal? PriceIncludingTax { get; set; }

    [JsonPropertyName("data")] [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public JsonElement? Data { get; set; }
}
