/*
 * Response body that may carry a Prescription under the JSON key prescription, otherwise null.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record RestoreCustomerPrescriptionResponseDTO
{
    [JsonPropertyName("prescription")]
    public Prescription? Prescription { get; set; }
}
