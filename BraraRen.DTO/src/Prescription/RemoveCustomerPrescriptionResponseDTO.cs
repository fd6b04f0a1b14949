using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Response to removal of a prescription from my customer account
/// </summary>
public record RemoveCustomerPrescriptionResponseDTO : CustomerApi.Shared.DTO.Prescriptions.RemoveCustomerPrescriptionResponseDTO
{
}
