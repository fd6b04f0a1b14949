/*
 * Whether a medication can be ordered now; zero means Unset.
 */
namespace BraraRen.DTO.Medication
{
    public enum ProcurableState
    {
        Unset = 0,
        Available = 1,
        NoAvailableScript = 2,
        OrderInProgress = 3
    }
}
