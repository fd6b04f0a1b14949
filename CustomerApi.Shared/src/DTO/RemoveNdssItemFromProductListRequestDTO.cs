/*
 * Names the customer and the item identifier to remove from a product list, in snake_case JSON.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record RemoveNdssItemFromProductListRequestDTO
{
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }

    [JsonPropertyName("identifier")]
    public string Identifier { get; set; }
}
