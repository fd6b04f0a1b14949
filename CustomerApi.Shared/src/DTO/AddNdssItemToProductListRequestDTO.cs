/*
 * Request record with a customer id, identifier and name mapped to snake_case JSON; null! only
 * suppresses nullable warnings.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record AddNdssItemToProductListRequestDTO
{
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; } = null!;

    [JsonPropertyName("identifier")]
    public string Identifier { get; set; } = null!;

    [JsonPropertyName("name")]
    public string Name { get; set; } = null!;
}
