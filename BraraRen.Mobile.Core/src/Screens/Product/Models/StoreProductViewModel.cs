/*
 * Holds product details as a procurable item whose order state is tracked, optionally on behalf of
 * a customer. SetOrderItemStateTracking records the customer and replaces the single active
 * subscription. That subscription merges an initial state lookup with service updates matching the
 * item's qualified identifier, then sets OrderState and CanIncrement. The identifier, source and
 * basket kind depend on whether the product is NDSS, so Product must be set before tracking
 * starts, as the constructor does.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Essential.Localization;
using ReactiveMarbles.Core;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using Sentry;
using ShoppingApi.Shared.DTO.Product;
using ShoppingApi.Shared.Enum;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Shared;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Product.Models
{
    public class StoreProductViewModel : RxObject, IProcurable, IRegisterAsSelf
    {
        protected IOrderService OrderService { get; }

        public StoreProductViewModel(StoreProductDetailsDTO product, IOrderService orderService)
        {
            Product = product;
            OrderService = orderService;
            // Registering the serial holder first means disposing Disposables also ends whatever
            // subscription it holds at that moment.
            _orderItemStateTrackingDisposable.DisposeWith(Disposables);
            SetOrderItemStateTracking(null);
        }

        public void SetOrderItemStateTracking(CustomerStubDTO customer)
        {
            ForCustomer = customer;
            // Assigning a new subscription disposes the previous one, so only updates for the
            // latest customer reach this instance.
            _orderItemStateTrackingDisposable.Disposable = Observable.Merge(
                    Observable.StartAsync(() => OrderService.GetStateOfProcurable(this)),
                    OrderService
                        .OrderItemStateUpdates
                        .Where(x => x.QualifiedProcurementCode == (((IProcurable) this).QualifiedIdentifier ?? "")))
                .Subscribe(state =>
                {
                    OrderState = state;
                    // With quantity 2 and a maximum of 5 this is true; with 5 and 5, or with no
                    // maximum, it is false.
                    CanIncrement = state.Quantity < state.MaxQuantity && state.MaxQuantity != null;
                }, ex => SentrySdk.CaptureException(ex));
        }

        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected CustomerStubDTO ForCustomer { get; set; }

        readonly SerialDisposable _orderItemStateTrackingDisposable = new SerialDisposable();

        StoreProductDetailsDTO _product;
        public StoreProductDetailsDTO Product
        {
            get => _product;
            set
            {
                this.RaiseAndSetIfChanged(ref _product, value);
                RaisePropertyChanged(nameof(PriceDisplay));
            }
        }

        OrderItemState _orderState;
        public OrderItemState OrderState { get => _orderState; set => this.RaiseAndSetIfChanged(ref _orderState, value); }

        bool _canIncrement;
        public bool CanIncrement { get => _canIncrement; set => this.RaiseAndSetIfChanged(ref _canIncrement, value); }

        public bool IsNdss => Product.Extensions.IsNdssProduct;

        public bool InStoreOnly => Product.Extensions.InStoreOnly;

        /// <summary>
        /// Shows the sale price if one is set, otherwise the list price.
        /// </summary>
        public decimal PriceDisplay => Product.PriceOnSale ?? Product.Price;

        string IProcurable.Source => !IsNdss ? "ecommerce" : "ndss";

        string IProcurable.SourceIdentifier => Product.Sku;

        string IProcurable.Name => Product.Name;

        /// <summary>
        /// NDSS products go to a separate basket kind; all others use the shopping basket.
        /// </summary>
        OrderItemKind IProcurable.Kind => IsNdss ? OrderItemKind.ValvibexBasket : OrderItemKind.ShoppingBasket;

        /// <summary>
        /// Availability is read only when Product is also a StoreProductSummaryDTO; otherwise, or
        /// for an unlisted value, no highlight is shown.
        /// </summary>
        public (string Title, System.Drawing.Color Colour, string Description)? InformationHighlight =>
            (Product as StoreProductSummaryDTO)?.Availability switch
            {
                "available" => null,
                "limited" => ("Limited Availability", (System.Drawing.Color) Styles.Instance.AppColours.SELREFENGrass,
                    null),
                "unavailable" => ("Currently Out of Stock", (System.Drawing.Color) Styles.Instance.AppColours.SELREFENRed,
                    "Unfortunately, this product is temporarily unavailable. Please contact us for an ETA."),
                "preorder" => ("Available within 48 hours", (System.Drawing.Color) Styles.Instance.AppColours.SELREFENSun,
                    "Expected in-store within 48 hours after order has been received."),
                _ => null
            };

        /// <summary>
        /// The customer prefix separates the same product ordered for different customers:
        /// "c7.ndss.A1" for customer c7, "ndss.A1" with no customer, "ecommerce.A1" for a non-NDSS
        /// item.
        /// </summary>
        string IProcurable.QualifiedIdentifier =>
            (ForCustomer != null ? $"{ForCustomer.CustomerId}." : "") + $"{((IProcurable) this).Source}." + ((IProcurable) this).SourceIdentifier;
    }
}
