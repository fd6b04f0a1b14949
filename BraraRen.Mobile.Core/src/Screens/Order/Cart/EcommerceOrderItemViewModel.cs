/*
 * Wraps an e-commerce order line for the cart. When an item with product data is set, it
 * recalculates whether the quantity can be raised and the price text. It reads name, image and
 * quantity limit from that product data. Its command opens the product page for the line.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Services.Order;
using Prism.Navigation;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Screens.Order.Cart;

public class EcommerceOrderItemViewModel : OrderItemViewModel, IRegisterAsSelf
{
    private readonly INavigationService _navigationService;
    public ReactiveCommand<Unit, Unit> ShowProductDetailCommand { get; }

    /// <summary>
    /// Hides the base Item with a typed view of the same value, so the cast throws if the base
    /// holds any other item type.
    /// </summary>
    public new EcommerceOrderItem Item
    {
        get => (EcommerceOrderItem) base.Item;
        set => base.Item = value;
    }

    public EcommerceOrderItemViewModel(IOrderService orderService, INavigationService navigationService) : base(orderService)
    {
        _navigationService = navigationService;

        ShowProductDetailCommand =
            ReactiveCommand.CreateFromTask(ShowProductDetail)
                .WithGlobalExceptionHandler();

        // Keep the increment state and price up to date
        this.WhenAnyValue(x => x.Item)
            .WhereNotNull()
            .Where(x => x.Data != null)
            .Subscribe(x =>
            {
                // If the quantity is less than the maximum quantity, we can increment
                CanIncrement = x.Quantity < x.Data?.MaxPurchaseQuantity;
                // The sale price is used when present, otherwise the normal price; for example, 3
                // units at a sale price of 4.50 give 13.50 before formatting.
                PriceDisplay = ((decimal)x.Quantity * (x.Data.PriceOnSaleIncludingTax ?? x.Data.PriceIncludingTax)).ToDollarCurrencyString();
            });

    }

    public override string Name => Item.Data?.Name;

    /// <summary>
    /// Uses the "f_2d" image when it exists and otherwise falls back to "f_3d".
    /// </summary>
    public override object Image => Item.Data?.Images.GetValueOrDefault("f_2d") ?? Item.Data?.Images.GetValueOrDefault("f_3d");

    /// <summary>
    /// With no product data there is no limit, so the value becomes int.MaxValue.
    /// </summary>
    public override int MaxQuantity => Item.Data?.MaxPurchaseQuantity ?? int.MaxValue;

    /// <summary>
    /// Does nothing without product data, because the navigation needs the product and store ids
    /// from it.
    /// </summary>
    private async Task ShowProductDetail()
    {
        if (Item.Data != null)
        {
            await _navigationService.NavigateAsync(nameof(Screens.Product.ProductDetailPage),
                    ("ProductId", Item.Data.ProductId),
                    ("StoreId", Item.Data.StoreId)
                );
        }

    }
}
