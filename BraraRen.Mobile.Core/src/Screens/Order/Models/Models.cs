namespace BraraRen.Mobile.Core.Screens.Order.Models;

using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Services.Order;

/// <summary>
/// Describes a view model that knows how to handle changes to the current order.
/// </summary>
public interface IOrderAwareViewModel
{
    /// <summary>
    /// Gets or sets the current store name.
    /// </summary>
    /// <value>The current store name, if present.</value>
    string? CurrentStoreName { get; set; }
}

/// <summary>
/// Describes something that knows how to set an order for display from a view model.
/// </summary>
public interface IOrderItemsListHelper
{
    /// <summary>
    /// Gets the grouped order items.
    /// </summary>
    /// <value>Order items, grouped according to the canonical kind.</value>
    ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> GroupedOrderItems { get; }

    /// <summary>
    /// Sets the order.
    /// </summary>
    /// <param name="order">The order.</param>
    /// <returns>A task to set the order for display.</returns>
    Task SetOrder(MobileOrder? order);
}

/// <summary>
/// Navigation parameter keys shared by the sender and the receiver of order navigation.
/// </summary>
public static class KnownOrderParameters
{
    /// <summary>
    /// nameof makes the key the text "OrderId", so renaming the constant also changes the key that
    /// both sides read.
    /// </summary>
    public const string OrderId = nameof(OrderId);
}
