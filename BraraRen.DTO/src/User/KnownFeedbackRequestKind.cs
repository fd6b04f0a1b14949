namespace BraraRen.DTO.User
{
    /// <summary>
    /// Contains well known feedback request types.
    /// </summary>
    public static class KnownFeedbackRequestKind
    {
        /// <summary>
        /// Represents default feedback requests.
        /// </summary>
        public const string Default = "default";
    }
}
