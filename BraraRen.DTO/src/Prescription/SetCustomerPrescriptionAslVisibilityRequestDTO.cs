using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Set the ASL visibility of a prescription
/// </summary>
public record SetCustomerPrescriptionAslVisibilityRequestDTO : CustomerApi.Shared.DTO.Prescriptions.SetCustomerPrescriptionAslVisibilityRequestDTO
{
}
