namespace BraraRen.DTO.User
{
    /// <summary>
    /// Enumerates the known my profile navigation methods.
    /// </summary>
    public enum MyProfileNavigationMethod
    {
        /// <summary>
        /// An unset value.
        /// </summary>
        Unset,

        /// <summary>
        /// The profile was navigated to from the Go Code handling code.
        /// </summary>
        FromGoCodeHandling,

        /// <summary>
        /// The app's name for the same method: going back re-runs launch routing.
        /// </summary>
        Eclipse = FromGoCodeHandling
    }
}
