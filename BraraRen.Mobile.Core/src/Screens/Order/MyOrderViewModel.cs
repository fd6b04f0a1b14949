/*
 * Keeps an order screen's grouped list of item view models in step with the order service's
 * current order, and handles adding items, adding medications, changing store and checking out.
 * The constructor seeds two placeholder groups and subscribes to CurrentOrder. Each non-null order
 * that arrives is diffed against the existing view models, which adds, rebinds or removes entries.
 * InitializeAsync resets an empty order and requests a fresh one. CheckOut validates the order and
 * store, refreshes availability and opens either an upsell page or a confirmation page. The
 * _shouldUpsellOnCheckout flag is shared between order updates and checkout.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.DTO.Markers;
using BraraRen.DTO.StoreLookup;
using Prism.Navigation;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Order;
using Serilog;
using Xamarin.CommunityToolkit.ObjectModel;

namespace BraraRen.Mobile.Core.Screens.Order
{
    public class MyOrderViewModel : ViewModelBase,
        IHaveOrderService, IHaveStore
    {
        /// <summary>
        /// Services are wrapped in Lazy and resolved only when their matching property is first
        /// read.
        /// </summary>
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IAnalyticsService> _analyticsService;
        private readonly Lazy<IScriptListService> _scriptGroupServiceFactory;
        
        public IOrderService OrderService => _orderService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        public IAnalyticsService AnalyticsService => _analyticsService.Value;
        public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;

        private StoreStubDTO _store;

        /// <summary>
        /// Filled from each incoming order in OnUpdatedOrder; change notification goes through the
        /// base class's RaiseAndSetIfChanged.
        /// </summary>
        public StoreStubDTO Store
        {
            get => _store;
            set => RaiseAndSetIfChanged(ref _store, value);
        }

        public ReactiveCommand<Unit, Unit> AddItemsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddMedicationsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ChangeStoreCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }

        /// <summary>
        /// Each group is keyed by item kind plus a display group name; lookups in OnUpdatedOrder
        /// match on the name alone.
        /// </summary>
        public ObservableCollection<Grouping<(CanonicalOrderItemKind kind, string group),  OrderItemViewModel>> GroupedOrderItems { get; }
        public MyOrderViewModel(
            Lazy<ILogger> loggerFactory, 
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IOrderService> orderService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IScriptListService> scriptGroupServiceFactory) 
            : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _mobileDialogService = mobileDialogService;
            _analyticsService = analyticsService;
            _scriptGroupServiceFactory = scriptGroupServiceFactory;
            ContinueCommand = CreateCommand(CheckOut);
            AddItemsCommand = CreateCommand(AddItems);
		    ChangeStoreCommand = CreateCommand(ChangeStore);
            AddMedicationsCommand = CreateCommand(AddMedications);
            
            GroupedOrderItems = new ObservableCollection<Grouping<(CanonicalOrderItemKind kind, string group), OrderItemViewModel>>
            {
                // Each default group holds a NullOrderItemViewModel placeholder. The removal pass
                // in OnUpdatedOrder skips these, so the Ecom and Medication groups never become
                // empty and are never dropped.
                new(
                    (CanonicalOrderItemKind.Ecom, CanonicalOrderItemKind.Ecom.DefaultGroupNameForItemKind()) ,
                    new[]
                    {
                        new NullOrderItemViewModel(OrderService)
                        {
                            Item = new OrderItem(){Source = "ecommerce"}
                        }
                    }
                ),
                
                new(
                    (CanonicalOrderItemKind.Medication, CanonicalOrderItemKind.Medication.DefaultGroupNameForItemKind()),
                    new[]
                    {
                        new NullOrderItemViewModel(OrderService)
                        {
                            Item = new OrderItem(){Source = "paper_script"}
                        }
                    })
            };
            
            
            // For each CurrentOrder value, the selector gives a 1 second throttle window to null
            // and 0.1 seconds to a non-null order. The order is then handled on the
            // synchronization context captured when the constructor runs, and awaited through
            // SelectMany. The subscription is disposed along with Disposables.
            this
                .WhenAnyValue(x => x.OrderService.CurrentOrder)
                .ThrottleToUI(x => x == null ? TimeSpan.FromSeconds(1) : TimeSpan.FromSeconds(.1))
                .ObserveOn(SynchronizationContext.Current)
                .SelectMany(async x => await OnUpdatedOrder(x))
                .Subscribe()
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Opens store selection modally; OnNavigatedTo accepts a store passed back under the
        /// "Store" key.
        /// </summary>
        private async Task ChangeStore(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/SelectStorePage", useModalNavigation: true);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // The store is handed to SetStoreTo without awaiting it, so OnNavigatedTo returns
            // before the change completes.
            if (parameters != null && parameters.ContainsKey(nameof(Store)))
            {
                SetStoreTo(parameters.GetValue<StoreStubDTO>(nameof(Store)));
            }
        }

        private async Task SetStoreTo(IStoreStub store)
        {
            // The change is skipped when the ids match, including when both stores are null. For
            // example, current store 12 and incoming store 12 does nothing.
            if (Store?.StoreId == store?.StoreId) return;
            
            var warning = await OrderService.GetWarningForChangeStore(store, OrderService.CurrentOrder);
            
            // With no alert required it proceeds directly; otherwise it proceeds only if the user
            // picks "Change".
            var okToShower = !warning.ShowAlert || await MobileDialogService.DisplayNativeAlertAsync(warning.Title, warning.Message, "Change", "Cancel");

            if (okToShower)
            {
                // Any exception from ChangeStore is turned into an alert instead of propagating.
                try
                {
                    await OrderService.ChangeStore(store);
                }
                catch (Exception e)
                {
                    MobileDialogService.DisplayNativeAlertAsync("Unable to change store", "Please try again later","OK");
                }
            }
        }
        
        /// <summary>
        /// Offers three choices, each pairing a label with a navigation action. Choose displays
        /// Item1, and the chosen action runs only when the returned label is non-blank.
        /// </summary>
        private async Task AddMedications(CancellationToken arg)
        {
            #pragma warning disable MA0056
            var result = await MobileDialogService
                .Choose("What would you like to do?",
                new (string, Func<Task>)[]
                {
                    ("Add paper script (image)", async () => await NavigationService.NavigateAsync("BaseNavigationPage/AddPhotoScriptPage", useModalNavigation: true)),
                    ("Add eScript", async () => await NavigationService.NavigateAsync("BaseNavigationPage/ManualTokenLookupPage", useModalNavigation: true)),
                    ("Add from myMeds", async () => await NavigationService.SelectSelrefenTabAsync("ScriptListPage", null))
                }.ToList(), x => x.Item1);
            #pragma warning restore MA0056
            
            if (!string.IsNullOrWhiteSpace(result.Item1))
            {
                await result.Item2();
            }
        }

        private async Task AddItems(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/ProductSearchPage", useModalNavigation: true);
        }
        
        /// <summary>
        /// A null order is ignored, leaving the current list and store untouched.
        /// </summary>
        private async Task<Unit> OnUpdatedOrder(MobileOrder order)
        {
            try
            {
                if (order == null)
                    return Unit.Default;

                Store = order?.Store;

                // Once checkout has cleared the flag, it is re-armed only by an order whose items
                // are null or empty. For example, a later order with zero items sets it back to
                // true, while one with three items leaves it false.
                if (!_shouldUpsellOnCheckout)
                {
                    _shouldUpsellOnCheckout = !order?.OrderItems?.Any() ?? true;
                }

                // Placeholders and real view models across all groups are matched to the order's
                // items by qualified identifier. This yields new order items, pairs of view model
                // and order item to rebind, and view models with no matching item.
                var diff = GroupedOrderItems
                    .SelectMany(g => g)
                    .Diff(order.OrderItems, x => x.Item.GetQualifiedIdentifier(), x => x.GetQualifiedIdentifier());

                foreach (var added in diff.Added)
                {
                    // The view model type is chosen from the runtime type of the order item.
                    // Anything that is not an ecommerce, photo script or NDSS item becomes a
                    // prescription view model, and each one copies IsNewOrder from the order.
                    OrderItemViewModel item = added switch
                    {
                        EcommerceOrderItem ecommerceOrderItem => new EcommerceOrderItemViewModel(OrderService, NavigationService)
                        {
                            Item = ecommerceOrderItem,
                            IsNewOrder = order.IsNewOrder
                        },
                        PhotoScriptOrderItem photoScriptOrderItem =>
                            new PhotoScriptOrderItemViewModel(OrderService, NavigationService, true)
                            {
                                Item = photoScriptOrderItem,
                                IsNewOrder = order.IsNewOrder
                            },
                        NdssOrderItem ndssOrderItem =>
                            new NdssOrderItemViewModel(OrderService, NavigationService)
                            {
                                Item = ndssOrderItem,
                                IsNewOrder = order.IsNewOrder
                            },
                        _ => new PrescriptionOrderItemViewModel(OrderService, NavigationService, ScriptListService)
                        {
                            Item = added,
                            IsNewOrder = order.IsNewOrder
                        },
                    };

                    // When no group has this name, a new group is created and keyed with the
                    // Medication kind whatever the item's type. It joins GroupedOrderItems only
                    // after the item is inserted.
                    var groupName = item.GetGroupNameForItem();
                    var group = GroupedOrderItems.FirstOrDefault(g => g.Key.group == groupName)
                                ?? new Grouping<(CanonicalOrderItemKind kind, string group), OrderItemViewModel>(
                                    (CanonicalOrderItemKind.Medication, groupName),
                                    Enumerable.Empty<OrderItemViewModel>());
                    group.Add(item);

                    if (!GroupedOrderItems.Contains(group))
                    {
                        GroupedOrderItems.Add(group);
                    }
                }

                // Matched items keep their existing view model instance and only the bound Item is
                // replaced.
                foreach (var (viewModel, orderItem) in diff.Updated)
                {
                    viewModel.Item = orderItem;
                }

                // A group is removed once it is empty. Because the default groups keep their
                // placeholder, only groups created in the add pass can disappear.
                foreach (var removed in diff.Removed)
                {
                    if (removed is NullOrderItemViewModel)
                        continue;

                    var group = GroupedOrderItems.FirstOrDefault(g => g.Items.Contains(removed));
                    if (group != null)
                    {
                        group.Remove(removed);

                        if (!group.Any())
                            GroupedOrderItems.Remove(group);
                    }
                }
            }
            catch (Exception e)
            {
                // Catching here and returning Unit keeps the SelectMany stream alive; an escaping
                // exception would end the CurrentOrder subscription.
                Logger.Error(e, "Error processing order update");
            }
            return Unit.Default;
        }
        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // An order that is missing, or has null or no items, is cleared silently so it starts
            // over.
            if (OrderService.CurrentOrder?.OrderItems == null 
             || !OrderService.CurrentOrder.OrderItems.Any())
            {
                Logger.Information("Resetting order to primary store");
                await OrderService.ClearOrderSilent();
            }

            // The fetch is not awaited; the list only changes when CurrentOrder emits through the
            // constructor's subscription.
            OrderService.PerformOrderAction(new GetOrderRequestDTO()).FireAndForgetSafeAsync();
        }
        
        /// <summary>
        /// Starts true, so the first checkout of a session goes to the upsell page.
        /// </summary>
        private bool _shouldUpsellOnCheckout = true;

        public async Task CheckOut(CancellationToken canceller = default)
        {
            // A missing order, or one whose items are null or empty, stops checkout with an alert.
            if (OrderService.CurrentOrder == null || !(OrderService.CurrentOrder.OrderItems?.Any() ?? false))
            {
                await MobileDialogService.DisplayNativeAlertAsync("No items",
                    "You must add items to your order before you can checkout", "OK");
                return;
            }

            // With no store, or a store without online shopping, the user may jump to store
            // selection; checkout still ends here either way.
            if (Store == null || !Store.OnlineShoppingAvailable)
            {
                if (await MobileDialogService.DisplayNativeAlertAsync("Change Store",
                        "Your selected store is unable to accept orders at this time. Please select a different store, or contact customer support.", "Change store",
                        "Cancel"))
                {
                    await ChangeStore(CancellationToken.None);
                }

                return;
            }

            // Only the message is used. A non-blank one is shown, and checkout then continues
            // regardless.
            var (_, message) = await OrderService.UpdateOrderAvailability(canceller);

            if (!string.IsNullOrWhiteSpace(message))
            {
                await MobileDialogService.Alert("Your order has been updated!", message, "Ok");
            }
            
            
            await OrderService.PrepareForCheckout(canceller);
            
            // The flag is cleared before navigating, so later checkouts go straight to
            // confirmation until an empty-order update re-arms it. Both pages receive the current
            // OrderId.
            if(_shouldUpsellOnCheckout)
            {
                _shouldUpsellOnCheckout = false;
                await NavigationService.NavigateAsync("CheckoutNavigationPage/CheckoutUpsellPage", new NavigationParameters()
                {
                    {"OrderId", OrderService.CurrentOrder.OrderId}
                }, useModalNavigation: true);
            }
            else
            {
                await NavigationService.NavigateAsync("CheckoutNavigationPage/CheckoutConfirmationPage", new NavigationParameters()
                {
                    {"OrderId", OrderService.CurrentOrder.OrderId}
                }, useModalNavigation: true);
            }
        }

        /// <summary>
        /// Clears the order with a user-facing message, nulls CurrentOrder and then awaits a fresh
        /// fetch. If the null reaches OnUpdatedOrder, it is ignored there.
        /// </summary>
        public async Task ResetOrder()
        {
            await OrderService.ClearOrder(showMessageToUser: true);
            OrderService.CurrentOrder = null;
            await OrderService.PerformOrderAction(new GetOrderRequestDTO());
        }
    }
}
