/*
 * Pairs one patient with their active and archived prescription groups.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.Prescription;

public record PatientScriptsDTO
{
    public PatientDTO Patient { get; set; }

    /// <summary>
    /// Both lists start empty rather than unset, so callers can add without creating them.
    /// </summary>
    public List<AppPrescriptionGroupDTO> Prescriptions { get; set; } = new();

    public List<AppPrescriptionGroupDTO> ArchivedPrescriptions { get; set; } = new();
}
