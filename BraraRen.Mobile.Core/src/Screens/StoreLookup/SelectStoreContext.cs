namespace BraraRen.Mobile.Core.Screens.StoreLookup;

/// <summary>
/// Describes a context for store lookup and selection.
/// </summary>
public enum SelectStoreContext
{
    /// <summary>
    /// Store lookup and selection when building an order.
    /// </summary>
    OrderStore,

    /// <summary>
    /// Store lookup and selection when changing the primary store.
    /// </summary>
    PrimaryStore,

    /// <summary>
    /// The page's name for OrderStore: opened modally from the cart.
    /// </summary>
    CartStoreSelector = OrderStore,
}
