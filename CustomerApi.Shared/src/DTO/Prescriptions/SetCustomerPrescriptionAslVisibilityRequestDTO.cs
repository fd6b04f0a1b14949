/*
 * Request carrying a prescription id, an asl_id, a device identifier and an is_visible flag;
 * IsVisible stays false when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions;

public record SetCustomerPrescriptionAslVisibilityRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string CustomerPrescriptionId { get; set; }

    [JsonPropertyName("asl_id")]
    public string AslId { get; set; }

    [JsonPropertyName("device_identifier")]
    public string DeviceIdentifier { get; set; }

    [JsonPropertyName("is_visible")]
    public bool IsVisible { get; set; }
}
