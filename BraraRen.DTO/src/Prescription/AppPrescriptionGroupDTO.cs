/*
 * Extends the shared prescription group record with archive, app-user and patient details for this
 * app.
 */
using CustomerApi.Shared.DTO.Prescriptions;

namespace BraraRen.DTO.Prescription;
public record AppPrescriptionGroupDTO : PrescriptionGroup
{
    public AppPrescriptionGroupDTO()
    {
    }
    /// <summary>
    /// The record copy constructor fills the base members from group; the three added properties
    /// keep their defaults.
    /// </summary>
    public AppPrescriptionGroupDTO(PrescriptionGroup group) : base(group)
    {
    }

    public bool IsArchiveGroup { get; set; }
    public bool IsAppUser { get; set; }
    public PatientDTO Patient { get; set; }
}
