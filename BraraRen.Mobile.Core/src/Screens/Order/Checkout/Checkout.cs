namespace BraraRen.Mobile.Core.Screens.Order.Checkout;

/// <summary>
/// Describes the order collection methods.
/// </summary>
public enum CheckoutCollectionMethod
{
    /// <summary>
    /// Describes the click and collect collection method.
    /// </summary>
    ClickAndCollect,

    /// <summary>
    /// Describes the delivery collection method.
    /// </summary>
    Delivery,
}

/// <summary>
/// Describes the checkout stage.
/// </summary>
public enum CheckoutStage
{
    /// <summary>
    /// Describs the confirmation stage.
    /// </summary>
    Confirmation,

    /// <summary>
    /// Describes the collection method stage.
    /// </summary>
    CollectionMethod,

    /// <summary>
    /// Describes the payment stage.
    /// </summary>
    Payment,
}

/// <summary>
/// Each value is the row index used on the checkout upsell page, which puts the summary between the
/// content and a trailing padding row.
/// </summary>
public enum CheckoutUpsellGridRow
{
    Content = 0,
    Summary = 1,
    Padding = 2,
}

/// <summary>
/// Expected flow is Init, then Fetching, then either Success or Error; Init is the default value of
/// an unset field.
/// </summary>
public enum CheckoutUpsellState
{
    /// <summary>
    /// The state when the view model is first created.
    /// </summary>
    Init,

    /// <summary>
    /// The state when fetching data to display in the view.
    /// </summary>
    Fetching,

    /// <summary>
    /// The state when the data has been fetched successfully, oassociated with the view.
    /// </summary>
    Success,

    /// <summary>
    /// The state when the data has been fetched, but has encountered an exception.
    /// </summary>
    Error,
}
