/*
 * Kinds of medication information badge; an unassigned value reads as Unset.
 */
namespace BraraRen.DTO.Medication
{
    public enum CustomerMedicationInformationBadgeKind
    {
        Unset = 0,
        Error = 1,
        Warning = 2,
        Success = 3,
    }
}
