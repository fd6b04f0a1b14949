using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Response to setting options for a prescription group
/// </summary>
public record SetCustomerPrescriptionGroupOptionsResponseDTO : CustomerApi.Shared.DTO.Prescriptions.SetCustomerPrescriptionGroupOptionsResponseDTO
{
}
