/*
 * Integer grid row indexes for the order page layout, store header first.
 */
namespace BraraRen.Mobile.Core.Screens.Order;

using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

public enum OrderPageGridRow
{
    StoreHeader = 0,
    Items = 1,
    Summary = 2,
}
