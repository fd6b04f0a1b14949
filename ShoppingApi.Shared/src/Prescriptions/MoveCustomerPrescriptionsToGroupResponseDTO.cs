/*
 * Empty record, so it serializes as a JSON object with no properties.
 */
namespace ShoppingApi.Shared.DTO.Prescriptions;

public record MoveCustomerPrescriptionsToGroupResponseDTO;
