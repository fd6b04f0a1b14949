namespace BraraRen.Mobile.Core.Screens.Order.Cart;

/// <summary>
/// Marks objects which include customer position details.
/// </summary>
public interface IHaveOrderItemCustomerDetails
{
    /// <summary>
    /// Gets customer details.
    /// </summary>
    /// <value>The customer details picked on the product page.</value>
    string CustomerDetails { get; }
}
