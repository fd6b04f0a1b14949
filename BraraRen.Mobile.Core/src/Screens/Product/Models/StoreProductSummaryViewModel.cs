/*
 * Wraps a product summary as a procurable shopping-basket item and keeps its current order state.
 * The constructor merges a one-off state lookup from the order service with the service's update
 * stream, filtered to this item's identifier. Each resulting value is written into OrderState.
 * That subscription is held in Disposables, which the owner must dispose to stop listening.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;
using BraraRen.DTO.Markers;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Product.Views;
using BraraRen.Mobile.Core.Services.Order;

namespace BraraRen.Mobile.Core.Screens.Product.Models
{
    public class StoreProductSummaryViewModel : RxObject, IProcurable, IRegisterAsSelf, IHaveSponsoredFlag
    {
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Resolves the lazily supplied service; the constructor's subscription forces it to
        /// resolve when the object is created.
        /// </summary>
        public IOrderService OrderService => _orderService.Value;

        readonly Lazy<IOrderService> _orderService;

        public StoreProductSummaryViewModel(StoreProductSummaryDTO product, Lazy<IOrderService> orderService)
        {
            _orderService = orderService;
            Product = product;
            Observable.Merge(
                    Observable.StartAsync(() => OrderService.GetStateOfProcurable(this)),
                    OrderService
                        .OrderItemStateUpdates
                        .Where(x => x.QualifiedProcurementCode == ((IProcurable) this).QualifiedIdentifier))
                .Subscribe(state => OrderState = state)
                .DisposeWith(Disposables);
        }

        StoreProductSummaryDTO _product;

        public StoreProductSummaryDTO Product
        {
            get => _product;
            set
            {
                // PriceDisplay and InStoreOnly are computed from Product, so their change
                // notifications are raised by hand after each assignment.
                this.RaiseAndSetIfChanged(ref _product, value);
                RaisePropertyChanged(nameof(PriceDisplay));
                RaisePropertyChanged(nameof(InStoreOnly));
            }
        }

        OrderItemState _orderState;

        public OrderItemState OrderState
        {
            get => _orderState; set => this.RaiseAndSetIfChanged(ref _orderState, value);
        }

        public bool IsSponsored => !String.IsNullOrEmpty(Product.Extensions.SponsorAdId);

        /// <summary>
        /// The sale price wins when present: Price 10 with PriceOnSale 8 shows 8, and with no sale
        /// price it shows 10.
        /// </summary>
        public decimal PriceDisplay => Product.PriceOnSale ?? Product.Price;

        /// <summary>
        /// Source and Kind are fixed here whatever IsNdss reports.
        /// </summary>
        string IProcurable.Source => "ecommerce";

        string IProcurable.SourceIdentifier => Product.Sku;

        string IProcurable.Name => Product.Name;

        public bool InStoreOnly => Product.Extensions.InStoreOnly;

        public bool IsNdss => Product.Extensions.IsNdssProduct;

        OrderItemKind IProcurable.Kind => OrderItemKind.ShoppingBasket;

        /// <summary>
        /// For SKU "A1" this yields "ecommerce.A1", the value that update events are matched
        /// against.
        /// </summary>
        string IProcurable.QualifiedIdentifier => $"{((IProcurable) this).Source}." + ((IProcurable) this).SourceIdentifier;

        public override string ToString() => $"{Product.Name}: {Product.Price.ToDollarCurrencyString()}";
    }
}
