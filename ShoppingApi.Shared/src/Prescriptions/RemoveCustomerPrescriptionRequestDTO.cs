/*
 * Request body naming one customer prescription by its string id, which may be null.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record RemoveCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string? CustomerPrescriptionId { get; set; }
}
