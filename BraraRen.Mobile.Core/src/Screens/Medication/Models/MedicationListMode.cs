/*
 * Selects between listing active medications and listing medication history.
 */
#region


#endregion

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public enum MedicationListMode
    {
        Active = 0,
        History
    }
}
