namespace BraraRen.DTO.User
{
    /// <summary>
    /// Enumerates known string literal values used for actions by the app when presenting feedback screens.
    /// </summary>
    public static class FeedbackAction
    {
        /// <summary>
        /// The literal "cancelled". This is used to indicate that the user cancelled the provision of feedback.
        /// </summary>
        public const string Cancelled = "cancelled";

        /// <summary>
        /// The literal "dismissed". This is used to indicate that the user dismissed the feedback screen.
        /// </summary>
        public const string Dismissed = "dismissed";

        /// <summary>
        /// The literal "submitted". This is used to indicate that the user submitted their feedback.
        /// </summary>
        public const string Submitted = "submitted";
    }
}
