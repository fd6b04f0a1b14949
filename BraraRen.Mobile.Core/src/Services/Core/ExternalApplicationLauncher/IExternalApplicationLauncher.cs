namespace BraraRen.Mobile.Core.Services.Core.ExternalApplicationLauncher
{
    /// <summary>
    /// A launcher for external applications
    /// </summary>
    public interface IExternalApplicationLauncher
    {
        #region External applications

        /// <summary>
        /// Launches the messages app.
        /// </summary>
        void LaunchMessages();

        /// <summary>
        /// Launches the mail app.
        /// </summary>
        void LaunchMail();

        #endregion

        #region Arbitrary
        /// <summary>
        /// Opens any URL in an external app; the string must form a valid URL.
        /// </summary>
        void LaunchArbitrary(string url);
        #endregion
    }
}
