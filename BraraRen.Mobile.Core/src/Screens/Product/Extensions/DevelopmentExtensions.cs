/*
 * Adds a label overlay to a Grid naming the customer being shopped for, driven by the
 * FixedCustomer property of the grid's inherited binding context.
 */
using System;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Screens.Cart.Controls.Header;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace  BraraRen.Mobile.Core.Screens.Product.Extensions;

public static class DevelopmentExtensions
{
    public static void AddShoppingForIndicator(this View v, Action<View> configure = null)
    {
        if (v is not Grid grid)
        {
            return;
        }
        
        // The label spans every row, at least one: a grid with 3 row definitions gets span 3, one
        // with none gets span 1; InputTransparent lets touches reach the content beneath, and the
        // label is hidden while FixedCustomer is null.
        grid.Children.Add(
            new Label { InputTransparent = true, FontSize = 12, BackgroundColor = Color.Black.MultiplyAlpha(0.6), TextColor = Color.White}
                .CenterHorizontal()
                .Bottom()
                .Bind(VisualElement.IsVisibleProperty, nameof(ICartHeaderViewModel.FixedCustomer), convert: (CustomerStubDTO customer) => customer is not null)
                .Padding(5)
                .Margin(20)
                .Row(0, Math.Max(1, ((Grid)v).RowDefinitions.Count))
                .Bind(Label.TextProperty, nameof(ICartHeaderViewModel.FixedCustomer), convert: (CustomerStubDTO customer) => $"Shopping for {customer?.GivenName ?? "null"} / {customer?.CustomerId} ")
                .Do(x => configure?.Invoke(x))
        );
    }
}
