/*
 * Request body that sends one customer prescription id, serialized under the JSON key
 * customer_prescription_id.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record ArchiveCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string? CustomerPrescriptionId { get; set; }
}
