/*
 * Kinds of supply tracking edit, with Cancel as the zero value.
 */
#region


#endregion

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public enum SupplyTrackingUpdateKind
    {
        Cancel = 0,
        StopTracking,
        UpdateSupply,
    }
}
