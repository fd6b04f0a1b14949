/*
 * Marks a medication in the add-to-order flow as due or merely orderable.
 */
namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    public enum AddMedsToOrderMedicationStatus
    {
        Due,
        AvailableToOrder
    }
}
