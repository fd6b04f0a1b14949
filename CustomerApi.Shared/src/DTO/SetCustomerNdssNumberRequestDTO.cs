/*
 * Sets a customer's NDSS number, with both named in snake_case JSON as customer_id and
 * ndss_number.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record SetCustomerNdssNumberRequestDTO
{
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }

    [JsonPropertyName("ndss_number")]
    public string NdssNumber { get; set; }
}
