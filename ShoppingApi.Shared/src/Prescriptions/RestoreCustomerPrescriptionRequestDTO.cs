/*
 * Request body carrying the customer prescription id under the JSON key customer_prescription_id.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record RestoreCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string? CustomerPrescriptionId { get; set; }
}
