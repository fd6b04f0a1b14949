namespace BraraRen.DTO.Notifications
{
    /// <summary>
    /// Lists well known notification categories for iPhone app notification identifiers.
    /// </summary>
    public static class KnownNotificationCategory
    {
        /// <summary>
        /// A booking.
        /// </summary>
        public const string Booking = "booking";

        /// <summary>
        /// An (active script list) medication.
        /// </summary>
        public const string Medication = "medication";

        /// <summary>
        /// A message.
        /// </summary>
        public const string Message = "message";

        /// <summary>
        /// An order.
        /// </summary>
        public const string Order = "order";
    }
}
