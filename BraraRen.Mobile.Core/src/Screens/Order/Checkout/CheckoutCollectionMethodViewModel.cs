/*
 * Drives the checkout step where the shopper picks Click & Collect or delivery, and checks whether
 * the order's billing and delivery details allow them to go on to payment. The constructor
 * subscribes to the order service's current order, mirrors it into Order, and recomputes
 * CanContinue and the invalid flags whenever the order or the delivery state changes. When the
 * order is set to ship and has a delivery address, CheckForDeliverySupport looks up the delivery
 * zone and options. The chosen option, its fee and the address are then written back through
 * OrderService.UpdateOrder. Address edits go to SetAddressPage and come back through
 * OnNavigatedTo, which either stores a new billing address or re-runs the delivery check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.StoreLookup;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Sentry;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutCollectionMethodViewModel : ViewModelBase, IHaveOrderService
    {
        private readonly Lazy<IOrderService> _orderService;
        
        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        private readonly Lazy<IStoreLookupService> _storeLookupService;
        
        /// <summary>
        /// Set from the "OrderId" navigation parameter in InitializeAsync; once set, the screen
        /// only follows current orders with that id. It is also passed on to the payment page.
        /// </summary>
        private string _lockedToOrderId;

        public override bool GoBackIsAnimated => false;

        public IOrderService OrderService => _orderService.Value;

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        
        public IStoreLookupService StoreLookupService => _storeLookupService.Value;
        
        private MobileOrder _order;
        
        public MobileOrder Order
        {
            get => _order;
            // Besides storing the order, recomputes IsClickCollectAvailable: collection is offered
            // unless the order reports HasNdssItem, and a null order leaves it available.
            set
            {
                RaiseAndSetIfChanged(ref _order, value);
                IsClickCollectAvailable =
                    !(value?.HasNdssItem ?? false);
            }
        }

        private bool _billingIsInvalid;
        public bool BillingIsInvalid
        {
            get => _billingIsInvalid;
            set => RaiseAndSetIfChanged(ref _billingIsInvalid, value);
        }

        private bool _shippingIsInvalid;
        public bool ShippingIsInvalid
        {
            get => _shippingIsInvalid;
            set => RaiseAndSetIfChanged(ref _shippingIsInvalid, value);
        }

        private bool _canContinue;
        public bool CanContinue
        {
            get => _canContinue;
            set => RaiseAndSetIfChanged(ref _canContinue, value);
        }

        private bool _deliveryIsAvailable;
        public bool DeliveryIsAvailable
        {
            get => _deliveryIsAvailable;
            set => RaiseAndSetIfChanged(ref _deliveryIsAvailable, value);
        }

        private DeliveryAddressValidityStatus _deliveryAddressValidityStatus;
        public DeliveryAddressValidityStatus DeliveryAddressValidityStatus
        {
            get => _deliveryAddressValidityStatus;
            set => RaiseAndSetIfChanged(ref _deliveryAddressValidityStatus, value);
        }

        private List<CheckoutConfirmationWarning> _warnings = new List<CheckoutConfirmationWarning>();
        public List<CheckoutConfirmationWarning> Warnings
        {
            get => _warnings;
            // Duplicates are removed on assignment, using CheckoutConfirmationWarning's equality,
            // before the new list is stored and change is raised.
            set => RaiseAndSetIfChanged(ref _warnings, value?.Distinct()?.ToList());
        }
        
        private List<Selectable<DeliveryOption>> _deliveryOptions = new List<Selectable<DeliveryOption>>();
        public List<Selectable<DeliveryOption>> DeliveryOptions
        {
            get => _deliveryOptions;
            set => RaiseAndSetIfChanged(ref _deliveryOptions, value);
        }
        
        /// <summary>
        /// A plain field, not a notifying property: it keeps the general delivery messages from the
        /// last options lookup. SelectDeliveryOption builds Warnings from it.
        /// </summary>
        public List<CheckoutConfirmationWarning> DeliveryOptionMessages = new List<CheckoutConfirmationWarning>();

        private DeliveryOption _selectedDeliveryOption;
        public DeliveryOption SelectedDeliveryOption
        {
            get => _selectedDeliveryOption;
            set => RaiseAndSetIfChanged(ref _selectedDeliveryOption, value);
        }

        /// <summary>
        /// The consignment whose delivery options are being fetched or are shown.
        /// CheckForDeliverySupport returns at once when asked about this same consignment, so
        /// clearing it forces a fresh lookup.
        /// </summary>
        private OrderConsignment _inProgressDeliveryConsignment;
        public OrderConsignment InProgressDeliveryConsignment
        {
            get => _inProgressDeliveryConsignment;
            set => RaiseAndSetIfChanged(ref _inProgressDeliveryConsignment, value);
        }

        private bool _isClickCollectAvailable = true;

        public bool IsClickCollectAvailable
        {
            get => _isClickCollectAvailable;
            private set => RaiseAndSetIfChanged(ref _isClickCollectAvailable, value);
        }

        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }
        public ReactiveCommand<OrderConsignment, Unit> CheckForDeliverySupportCommand { get; set; }
        public ReactiveCommand<OrderConsignmentKind, Unit> EditAddressCommand { get; set; }

        public CheckoutCollectionMethodViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IOrderService> orderService, Lazy<IMobileDialogService> mobileDialogService, Lazy<IStoreLookupService> storeLookupService) : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _mobileDialogService = mobileDialogService;
            _storeLookupService = storeLookupService;
            
            // Follows the service's current order into Order. Until InitializeAsync sets
            // _lockedToOrderId, any non-null order passes the filter. Updates are observed on the
            // synchronization context captured when the view model is constructed.
            this.WhenAnyValue(x => x.OrderService.CurrentOrder)
                .WhereNotNull()
                .Where(x => _lockedToOrderId == null || x.OrderId == _lockedToOrderId)
                .ObserveOn(SynchronizationContext.Current) 
                .Subscribe(x => Order = x)
                .DisposeWith(Disposables);
            
            ContinueCommand = CreateCommand(Continue);
            CheckForDeliverySupportCommand = this.CreateCommand<OrderConsignment>(CheckForDeliverySupport);
            EditAddressCommand = this.CreateCommand<OrderConsignmentKind,Unit>(EditAddress);

            this.WhenAnyValue(x => x.Order)
                .WhereNotNull() //Only add to observable chain when `Order` is not `null`.
                .Subscribe(x =>
                {
                    DeliveryIsAvailable = !x.Store.DeliveryUnavailable;
                });

            // Recomputes the validation flags whenever the collection method, either address, the
            // "delivery address is also billing" flag, the address validity or the chosen option
            // changes.
            this
                .WhenAnyValue(
                    x => x.Order.CollectionMethod, 
                    x => x.Order.BillTo,
                    x => x.Order.ShipTo,
                    x => x.Order.MyDeliveryAddressIsAlsoMyBillingAddress,
                    x => x.DeliveryAddressValidityStatus,
                    x => x.SelectedDeliveryOption,
                    (cm, bt, st, btst, davs, sdo) => (cm, bt, st, btst, davs, sdo)) 
                .ObserveOn(SynchronizationContext.Current) 
                .Subscribe(x =>
                {
                    // Billing counts as present either with a BillTo, or when shipping with the
                    // shared-address flag set and a ShipTo to stand in for it.
                    var billingIsValidModelWise = x.Item2 != null
                           || x.cm == OrderConsignmentKind.Ship && x.btst && x.Item3 != null;
                    var shippingIsValidModelWise = x.Item3 != null;

                    // The zone lookup's verdict only matters for delivery; any other method treats
                    // the delivery address as valid.
                    var validDeliveryAddress = x.cm == OrderConsignmentKind.Ship ? x.davs is { Valid: true } : true;

                    // Picks the address whose contact details are checked for billing. For
                    // example, Ship with the shared flag set uses ShipTo, while Collect, or Ship
                    // with the flag clear, uses BillTo.
                    var billing = x.cm == OrderConsignmentKind.Collect || x.cm == OrderConsignmentKind.Ship && !x.btst
                        ? x.Item2
                        : x.Item3;
                    var delivery = x.Item3;

                    billingIsValidModelWise = billingIsValidModelWise && billing.ContactDetailsAreValid();
                    shippingIsValidModelWise = shippingIsValidModelWise && delivery.ContactDetailsAreValid();
                    
                    // Any method other than Collect needs a valid zone result and one selected
                    // option in DeliveryOptions. Collect skips this check.
                    var deliveryOptionsSelectionIsValid = x.cm != OrderConsignmentKind.Collect
                        ? (x.davs?.Valid ?? false) && DeliveryOptions?.FirstOrDefault(j => j.Selected) != null
                        : true;
                    
                    // For example, Collect with a BillTo whose contact details are valid can
                    // continue with no ShipTo at all. Ship also needs valid shipping details and a
                    // valid delivery address.
                    var canContinue = billingIsValidModelWise &&
                                      (x.cm != OrderConsignmentKind.Ship || shippingIsValidModelWise && validDeliveryAddress) &&
                                      deliveryOptionsSelectionIsValid;

                    // The invalid flags are only raised for an address that exists, so an empty
                    // address is not marked as an error.
                    BillingIsInvalid = !billingIsValidModelWise && billing != null;
                    ShippingIsInvalid = !shippingIsValidModelWise && delivery != null;
                    
                    CanContinue = canContinue;
                })
                .DisposeWith(Disposables);
            
            // In Ship mode, each new non-null ShipTo starts a delivery check.
            // CheckForDeliverySupport clears ShipTo, and the null is filtered out before
            // DistinctUntilChanged. So when SelectDeliveryOption writes the same consignment back,
            // it equals the last value passed and does not start another lookup.
            this.WhenAnyValue(
                    x => x.Order.BillTo,
                    x => x.Order.ShipTo,
                    x => x.Order.CollectionMethod,
                    x => x.Order.MyDeliveryAddressIsAlsoMyBillingAddress,
                    (bt, st, cm, btst) => (bt, st, cm, btst))
                .Where(x => x.cm == OrderConsignmentKind.Ship)
                .Select(x => x.Item2)
                .WhereNotNull()
                .DistinctUntilChanged()
                .ObserveOn(SynchronizationContext.Current) 
                .InvokeCommand(CheckForDeliverySupportCommand)
                .DisposeWith(Disposables);
        }
        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            _lockedToOrderId = parameters.GetValue<string>("OrderId");
        }
        
        private async Task Continue(CancellationToken arg)
        {
            // Picks the message by cause: a shipping order with no chosen option gets the
            // delivery-method alert, and every other blocked case gets the address alert. Neither
            // alert is awaited.
            if (!CanContinue)
            {
                if(SelectedDeliveryOption == null && Order.CollectionMethod == OrderConsignmentKind.Ship)
                {
                    MobileDialogService.DisplayNativeAlertAsync(
                    "Missing a delivery method",
                    "Please select a delivery method before continuing.",
                    "Ok").FireAndForgetSafeAsync();
                } else {
                    MobileDialogService.DisplayNativeAlertAsync(
                    "Address details are incomplete",
                    "Please ensure billing and/or delivery details are provided before continuing.",
                    "Ok").FireAndForgetSafeAsync();
                }
                return;
            }

            await NavigationService.NavigateAsync("CheckoutPaymentPage",
                new NavigationParameters()
                {
                    { "OrderId", _lockedToOrderId }
                });
        }
        
        /// <summary>
        /// Opens SetAddressPage with the current ShipTo or BillTo for the given kind. OnNavigatedTo
        /// looks for the same two parameter keys when the screen is shown again.
        /// </summary>
        private async Task<Unit> EditAddress(OrderConsignmentKind kind, CancellationToken arg)
        {
            var consignment = kind == OrderConsignmentKind.Ship
                ? Order.ShipTo : Order.BillTo;

            await NavigationService.NavigateAsync("SetAddressPage", 
                ("OrderConsignmentKind", kind),
                ("OrderConsignment", consignment));
            
            return Unit.Default;
        }

        public override void OnNavigatedTo( INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // An updated address arriving with a kind is handled here, and the later
            // delivery-unavailable check is then skipped.
            var updatedConsignment = parameters.GetValue<OrderConsignment>("OrderConsignment");

            if (updatedConsignment != null)
            {
                var kind = parameters.GetValue<OrderConsignmentKind?>("OrderConsignmentKind");
                if (kind != null)
                {
                    switch (kind)
                    {
                        // A Collect-kind address becomes the billing address directly. Any other
                        // kind goes through the delivery check, and ShipTo is only written later,
                        // once an option is selected.
                        case OrderConsignmentKind.Collect:
                            OrderService.UpdateOrder(o =>
                            {
                                o.BillTo = updatedConsignment;
                            });

                            break;
                        default:
                            CheckForDeliverySupportCommand.Execute(updatedConsignment).Subscribe();
                            break;
                    }
                    return;
                }
            }

            // When this flag arrives, the in-progress consignment is cleared so the guard in
            // CheckForDeliverySupport does not skip re-checking the current ShipTo.
            var deliveryOptionUnavailable = parameters.GetValue<bool>("Fast Delivery is no longer available");
            if (deliveryOptionUnavailable)
            {
                InProgressDeliveryConsignment = null;
                CheckForDeliverySupportCommand.Execute(Order.ShipTo).Subscribe();
            }
        }

        /// <summary>
        /// Resets the option lists and warnings, looks up the zone and the delivery options, then
        /// rebuilds the selectable options. If exactly one option is available it is selected
        /// automatically; any failure goes to HandleFailedToGetDeliveryOptions.
        /// </summary>
        public async Task<Unit> CheckForDeliverySupport(OrderConsignment consignment, CancellationToken canceller)
        {
            if (consignment == InProgressDeliveryConsignment) return Unit.Default;
            InProgressDeliveryConsignment = consignment;

            DeliveryOptions = new List<Selectable<DeliveryOption>>();
            DeliveryOptionMessages = new List<CheckoutConfirmationWarning>();
            Warnings = new List<CheckoutConfirmationWarning>();
            
            try
            {
                var deliveryZone = await StoreLookupService.GetDeliveryZoneForConsignment(Order.StoreId, consignment, canceller);
                
                // A null zone is sent as "Unset". The lookup itself never returns "Unset", so an
                // address counts as valid whenever options come back.
                var optionsResponse = await OrderService.GetDeliveryOptions(consignment, deliveryZone ?? "Unset", canceller);
                
                var options = optionsResponse.DeliveryOptions;
                
                // The address is valid only when at least one option came back and the zone isn't
                // "Unset"; the zone is kept even when the address is invalid.
                DeliveryAddressValidityStatus = new DeliveryAddressValidityStatus()
                {
                    Valid = options.Any() && deliveryZone != "Unset",
                    Zone = deliveryZone
                };
                
                // ShipTo is cleared while an option is chosen and the zone is saved;
                // SelectDeliveryOption puts the consignment back as ShipTo.
                await OrderService.UpdateOrder(o =>
                {
                    o.ShipTo = null;
                    o.DeliveryZone = DeliveryAddressValidityStatus.Zone;
                });
                
                InProgressDeliveryConsignment = consignment;

                var currOption = DeliveryOptions?.FirstOrDefault(x => x.Selected);
                var currOptionIdentifier = currOption?.Item.Identifier ?? Guid.NewGuid().ToString();

                // Combines the response's general messages with the messages of options of the
                // same kind as the selected option. When none is selected, currOption is null and
                // only options whose Kind compares equal to null would add messages.
                DeliveryOptionMessages = optionsResponse.Messages
                    .Concat(optionsResponse.DeliveryOptions.Where(i => i.Kind == currOption?.Item.Kind).SelectMany(x => x.Messages))
                    .Select(x => new CheckoutConfirmationWarning()
                    {
                        Text = x.Message
                    })
                    .ToList();

                // An option starts selected only if it is available and its Identifier equals
                // currOptionIdentifier. A new random GUID stands in when nothing was selected, so
                // it matches no option.
                DeliveryOptions = options.Select(x =>
                        new Selectable<DeliveryOption>(new DeliveryOption(x, Order))
                        {
                            Selected = x.Available && x.Identifier == currOptionIdentifier
                        })
                    .ToList();

                SelectedDeliveryOption = DeliveryOptions.FirstOrDefault(x => x.Selected)?.Item;
                Warnings = DeliveryOptionMessages;
                // For example, three options with just one available: that one is passed to
                // SelectDeliveryOption, which toggles it on and writes it to the order.
                if (DeliveryOptions.Count(x => x.Item.Available) == 1)
                {
                    await SelectDeliveryOption(DeliveryOptions.First(x => x.Item.Available));
                }
                
            }
            catch (Exception ex)
            {
                // The error is reported to Sentry before the shopper is asked to retry or switch
                // to collection.
                SentrySdk.CaptureException(ex);
                await HandleFailedToGetDeliveryOptions(consignment);
            }

            return Unit.Default;
        }
        
        /// <summary>
        /// Toggles an available option; unavailable options are ignored. Every option is deselected
        /// first, so at most one stays selected. Tapping the selected option again leaves none
        /// selected and clears the delivery fields on the order.
        /// </summary>
        public async Task SelectDeliveryOption(Selectable<DeliveryOption> option)
        {
            if (!option.Item.Available) return;

            var newSelectedValue = !option.Selected;
            DeliveryOptions.ForEach(x => x.Selected = false);
            option.Selected = newSelectedValue;
            if (newSelectedValue)
            {
                await OrderService.UpdateOrder(o =>
                {
                    o.ShipTo = InProgressDeliveryConsignment;
                    o.DeliveryFee = option.Item.Price;
                    o.DeliveryFeeFreeThreshold = option.Item.FreeDeliveryThreshold;
                    o.DeliveryOption = option.Item;
                });

                // While an option is chosen, its own messages are shown after the general ones;
                // deselecting it falls back to the general messages alone.
                Warnings = DeliveryOptionMessages.Concat(option.Item.Messages.Select(x => new CheckoutConfirmationWarning()
                {
                    Text = x.Message
                })).ToList();
            }
            else
            {
                await OrderService.UpdateOrder(o =>
                {
                    o.ShipTo = null;
                    o.DeliveryFee = null;
                    o.DeliveryFeeFreeThreshold = null;
                    o.DeliveryOption = null;
                });
                Warnings = DeliveryOptionMessages;
            }

            SelectedDeliveryOption = option.Item;
        }
        
        /// <summary>
        /// Marks the address invalid and clears the options, the selection and the in-progress
        /// consignment, so a retry isn't stopped by the guard in CheckForDeliverySupport. It then
        /// asks the shopper to try again or to switch to collection.
        /// </summary>
        private async Task<Unit> HandleFailedToGetDeliveryOptions(OrderConsignment consignment)
        {
            DeliveryAddressValidityStatus = new DeliveryAddressValidityStatus()
            {
                Valid = false
            };

            DeliveryOptions = null;
            SelectedDeliveryOption = null;
            InProgressDeliveryConsignment = null;
            
            await OrderService.UpdateOrder(o =>
            {
                o.ShipTo = null;
            }, persist: false); // Already saving from earlier

            var retryResponse = await MobileDialogService.DisplayNativeAlertAsync(
                "Failed to retrieve delivery options",
                "Something went wrong when attempting to retrieve delivery options for your address. Try again or select Click & Collect",
                "Try again", "Switch to Click & Collect");

            // "Try again" re-runs the check for the same consignment without awaiting it. The
            // other choice sets the order to Collect and clears its delivery fee, zone and
            // free-delivery threshold.
            if (retryResponse)
            {
                CheckForDeliverySupportCommand.Execute(consignment).Subscribe();    
            }
            else
            {
                // Switch to click and collect
                await OrderService.UpdateOrder(o =>
                {
                    o.CollectionMethod = OrderConsignmentKind.Collect;
                    o.DeliveryFee = null;
                    o.DeliveryZone = null;
                    o.DeliveryFeeFreeThreshold = null;
                });
            }
            
            return Unit.Default;
        }
    }
}
