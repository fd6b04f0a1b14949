namespace BraraRen.DTO.Shared
{
    /// <summary>
    /// Enumerates the states that a procurable may be in.
    /// </summary>
    public enum ProcurableState
    {
        /// <summary>
        /// An unset state.
        /// </summary>
        Unset,

        /// <summary>
        /// The procurable is available and may be procured.
        /// </summary>
        Available,

        /// <summary>
        /// There is no available script for the procurable.
        /// </summary>
        NoAvailableScript,

        /// <summary>
        /// An order involving the procurable (such as a repeat dispense request) is already in progress.
        /// </summary>
        OrderInProgress
    }
}
