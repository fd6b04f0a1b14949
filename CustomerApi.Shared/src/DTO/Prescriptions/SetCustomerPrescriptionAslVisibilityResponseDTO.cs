/*
 * Response holding only a flag, serialized under the success key.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions;

public record SetCustomerPrescriptionAslVisibilityResponseDTO
{
    [JsonPropertyName("success")]
    public bool Success { get; set; }
}
