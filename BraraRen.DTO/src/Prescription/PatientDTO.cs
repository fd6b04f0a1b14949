/*
 * Identifies a patient by prescription subject, with a display name and a HasAsl flag.
 */
using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;
public record PatientDTO
{
    public PrescriptionSubject Id { get; set; }

    public string DisplayName { get; set; }

    public bool HasAsl { get; set; }
}
