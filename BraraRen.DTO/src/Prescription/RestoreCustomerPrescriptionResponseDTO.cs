/*
 * Restore-prescription response with the same fields as the restore request.
 */
using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

public record RestoreCustomerPrescriptionResponseDTO : RestoreCustomerPrescriptionRequestDTO
{
}
