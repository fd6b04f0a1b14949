/*
 * Redeclares the shared archive response record in this namespace, adding no members.
 */
namespace BraraRen.DTO.Prescription;

public record ArchiveCustomerPrescriptionResponseDTO : CustomerApi.Shared.DTO.Prescriptions.ArchiveCustomerPrescriptionResponseDTO
{
}
