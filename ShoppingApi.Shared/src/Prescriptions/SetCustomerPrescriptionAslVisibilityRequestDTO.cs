/*
 * Carries a customer prescription id, an ASL id, a device identifier and the desired visibility
 * flag, each under a fixed snake_case JSON name.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions;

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
