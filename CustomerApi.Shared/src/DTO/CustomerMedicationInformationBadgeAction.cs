namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Action a badge offers the customer. Unset is zero, the default when no action was assigned.
    /// </summary>
    public enum CustomerMedicationInformationBadgeAction
    {
        Unset = 0,
        /// <summary>
        /// Add this item to the cart
        /// </summary>
        AddToCart = 1,

        /// <summary>
        /// This item requires a reminder setting
        /// </summary>
        SetReminder = 2
    }
}
