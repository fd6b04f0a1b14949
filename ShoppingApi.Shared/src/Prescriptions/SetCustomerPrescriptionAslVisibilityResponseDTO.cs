/*
 * Reports whether setting the visibility succeeded, as a single "success" JSON flag.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions;

public record SetCustomerPrescriptionAslVisibilityResponseDTO
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}
