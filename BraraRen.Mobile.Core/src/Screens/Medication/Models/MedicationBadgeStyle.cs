/*
 * Badge styles that MedicationViewModel picks from days of supply and repeats.
 */
namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public enum MedicationBadgeStyle
    {
        Positive = 0,
        Warning,
        Negative,
        Information,
        Disabled,
    }
}
