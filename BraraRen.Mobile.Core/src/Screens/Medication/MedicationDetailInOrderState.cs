/*
 * Order states a medication detail can show, with explicit values zero to three.
 */
namespace BraraRen.Mobile.Core.Screens.Medication
{
    public enum MedicationDetailInOrderState
    {
        NotOrderable = 0,
        InOrder = 1,
        NotInOrder = 2,
        OrderPending = 3
    }
}
