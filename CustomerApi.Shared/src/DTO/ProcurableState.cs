namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Whether a prescription can be ordered now. Unset is zero, the default, and means none of the
    /// other states was determined.
    /// </summary>
    public enum ProcurableState
    {
        Unset = 0,
        /// <summary>
        /// This script is available for procurement now.
        /// </summary>
        Available = 1,
        /// <summary>
        /// Unable to place this order.
        /// </summary>
        NoAvailableScript = 2,
        /// <summary>
        /// An order for this script is already in progress.
        /// </summary>
        OrderInProgress = 3
    }
}
