/*
 * Response record with no properties, so it serializes to an empty JSON object.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record RemoveCustomerPrescriptionResponseDTO
{
    // (NOTE): No properties.
}
