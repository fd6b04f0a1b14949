/*
 * Request record for adding an electronic prescription; each property maps to a snake_case JSON
 * key and is nullable, so a missing key deserializes as null.
 */
using System.Text.Json.Serialization;

#nullable enable
namespace CustomerApi.Shared.DTO;

public record AddElectronicPrescriptionReqDTO
{
    [JsonPropertyName("customer_id")]
    public string? CustomerId { get; set; }
    [JsonPropertyName("device_identifier")]
    public string? DeviceIdentifier { get; set; }
    [JsonPropertyName("for_customer_id")]
    public string? ForCustomerId { get; set; }
    [JsonPropertyName("token")]
    public string? Token { get; set; }
}
