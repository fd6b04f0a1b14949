/*
 * Wraps an NDSS order line for the cart. When an item with data is set, it refreshes the price
 * text, whether the quantity can be raised, and a preorder flag. Quantity limits fall back to 1
 * when product details are missing. It also builds a customer line for display. Its command opens
 * the product page locked to the item's customer.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Services.Order;
using Prism.Navigation;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Order;

namespace BraraRen.Mobile.Core.Screens.Order.Cart;

public class NdssOrderItemViewModel : OrderItemViewModel, IRegisterAsSelf, IHaveOrderItemCustomerDetails
{
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Backing field for IsPreorder, which raises change notifications only when the value actually
    /// changes.
    /// </summary>
    private bool _isPreorder;
    public ReactiveCommand<Unit, Unit> ShowProductDetailCommand { get; }

    public new NdssOrderItem Item
    {
        get => (NdssOrderItem) base.Item;
        set => base.Item = value;
    }

    public bool IsPreorder
    {
        get => _isPreorder;
        set => this.RaiseAndSetIfChanged(ref _isPreorder, value);
    }

    public NdssOrderItemViewModel(IOrderService orderService, INavigationService navigationService) : base(orderService)
    {
        _navigationService = navigationService;

        ShowProductDetailCommand =
            ReactiveCommand.CreateFromTask(ShowProductDetail)
                .WithGlobalExceptionHandler();

        // Keep the price, increment state and preorder flag up to date
        this.WhenAnyValue(x => x.Item)
            .WhereNotNull()
            .Where(x => x.Data != null)
            .Subscribe(x =>
            {
                // The price is always shown as the fixed text "$TBC", whatever the quantity.
                PriceDisplay = "$TBC";
                // If the quantity is less than the maximum quantity, we can increment
                CanIncrement = x.Quantity < (x.Data?.Product?.MaxPurchaseQuantity ?? 1);
                // The flag is true only for an exact, case-sensitive match on "preorder".
                IsPreorder = x.Data?.Product?.Availability == "preorder";
            });
    }

    public override string Name => Item.Name;

    public override object Image => Item.Data?.Product?.Images.GetValueOrDefault("f_2d");

    /// <summary>
    /// Kept in step with the CanIncrement rule above, so both use a default of 1.
    /// </summary>
    public override int MaxQuantity => Item.Data?.Product?.MaxPurchaseQuantity ?? 1;

    /// <summary>
    /// The SKU comes from the item's source identifier and the store from the order service.
    /// CurrentStore is assumed to be set whenever product data exists.
    /// </summary>
    private async Task ShowProductDetail()
    {
        if (Item.Data != null)
        {
            await _navigationService.NavigateAsync(nameof(Screens.Product.ProductDetailPage),
                ("ProductSku", Item.SourceIdentifier),
                ("StoreId", OrderService.CurrentStore!.StoreId),
                ("FixedCustomer", new CustomerStubDTO() { CustomerId = Item.Data.CustomerId, GivenName = Item.Data.CustomerName })
                );
        }

    }

    /// <summary>
    /// Throws if Data is null; gives the customer name, three spaces, then "NDSS: " and the number.
    /// </summary>
    public string CustomerDetails => $"{Item.Data!.CustomerName}   NDSS: {Item.Data.CustomerNdssNumber}";
}
