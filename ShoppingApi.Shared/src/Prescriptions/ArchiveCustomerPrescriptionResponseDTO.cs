/*
 * Response body holding an optional Prescription under the JSON key prescription, left null when
 * absent.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record ArchiveCustomerPrescriptionResponseDTO
{
    [JsonPropertyName("prescription")]
    public Prescription? Prescription { get; set; }
}
