/*
 * Restores a prescription, reusing the shared request shape with no additions.
 */
using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

public record RestoreCustomerPrescriptionRequestDTO : CustomerApi.Shared.DTO.Prescriptions.RestoreCustomerPrescriptionRequestDTO
{
}
