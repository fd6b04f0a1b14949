using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Set options for a prescription group
/// </summary>
public record SetCustomerPrescriptionGroupOptionsRequestDTO : CustomerApi.Shared.DTO.Prescriptions.SetCustomerPrescriptionGroupOptionsRequestDTO
{
}
