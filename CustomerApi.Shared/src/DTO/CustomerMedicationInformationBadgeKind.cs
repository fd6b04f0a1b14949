/*
 * Badge severity levels; Unset is zero, the default for unassigned values.
 */
namespace CustomerApi.Shared.DTO
{
    public enum CustomerMedicationInformationBadgeKind
    {
        Unset = 0,
        Error = 1,
        Warning = 2,
        Success = 3
    }
}
