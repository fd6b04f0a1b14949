/*
 * An empty record, so it serializes as an empty JSON object.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

public record ArchiveHistoricPrescriptionsResponseDTO
{
}
