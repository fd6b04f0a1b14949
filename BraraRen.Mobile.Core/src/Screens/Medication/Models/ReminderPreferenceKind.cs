/*
 * Kinds of reminder preference, with explicit values zero to three.
 */
namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public enum ReminderPreferenceKind
    {
        WhenNoRepeatsRemaining = 0,
        WhenSupplyIsLow = 1,
        OnDayOfMonth = 2,
        OnPeriodicDay = 3
    }
}
