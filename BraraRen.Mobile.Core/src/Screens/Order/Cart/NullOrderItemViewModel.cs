/*
 * Placeholder item view model with no behaviour of its own; the list helper adds it only to create
 * group headers and filters it out of the shown rows.
 */
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Services.Order;

namespace BraraRen.Mobile.Core.Screens.Order.Cart;

public class NullOrderItemViewModel : OrderItemViewModel, IRegisterAsSelf
{
    public NullOrderItemViewModel(IOrderService orderService) : base(orderService)
    {

    }
}
