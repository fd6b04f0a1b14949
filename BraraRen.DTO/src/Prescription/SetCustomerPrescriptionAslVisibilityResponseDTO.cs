using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;

/// <summary>
/// Response to setting the ASL visibility of a prescription
/// </summary>
public record SetCustomerPrescriptionAslVisibilityResponseDTO : CustomerApi.Shared.DTO.Prescriptions.SetCustomerPrescriptionAslVisibilityResponseDTO
{
}
