/*
 * Actions a medication information badge can offer; Unset is the zero default.
 */
namespace BraraRen.DTO.Medication
{
    public enum CustomerMedicationInformationBadgeAction
    {
        Unset = 0,
        AddToCart = 1,
        SetReminder = 2
    }
}
