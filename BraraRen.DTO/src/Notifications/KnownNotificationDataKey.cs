namespace BraraRen.DTO.Notifications
{
    /// <summary>
    /// Lists well known data keys.
    /// </summary>
    public static class KnownNotificationDataKey
    {
        /// <summary>
        /// The key name for an order identifier.
        /// </summary>
        public const string OrderId = "order_id";

        /// <summary>
        /// The key name for a store identifier.
        /// </summary>
        public const string StoreId = "store_id";

        /// <summary>
        /// The key name for a category.
        /// </summary>
        public const string Category = "category";

        /// <summary>
        /// Launch URLs.
        /// </summary>
        public const string LaunchUrl = "launch_url";

        /// <summary>
        /// This indicates the 'kind' of notification/alert.
        /// </summary>
        public const string Kind = "kind";
    }
}
