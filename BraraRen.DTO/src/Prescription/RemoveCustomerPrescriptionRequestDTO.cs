using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Remove a prescription from my customer account
/// </summary>
public record RemoveCustomerPrescriptionRequestDTO : CustomerApi.Shared.DTO.Prescriptions.RemoveCustomerPrescriptionRequestDTO
{
}
