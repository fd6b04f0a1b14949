/*
 * Two-state flag for whether a medication's supply is being tracked.
 */
#region


#endregion

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public enum MedicationSupplyTrackingState
    {
        Tracking = 0,
        NotTracking
    }
}
