/*
 * Shows one order's items in sorted groups and, right after an order is submitted, a confirmation
 * alert. InitializeAsync resolves the order from navigation parameters, fetching it by store and
 * purchase number when only those are given. Failing both, it falls back to the order service's
 * current order and that helper's live grouping. A passed or fetched order goes through SetOrder,
 * which builds a DynamicData pipeline feeding GroupedOrderItems. Order must be set before SetOrder
 * or GetDeliveryMessagesForOrder runs, since both read it, and Dismiss returns modally, asking for
 * the dashboard tab after a submission.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.StoreLookup;
using BraraRen.Mobile.Core.Services.User;
using Prism.Common;
using Prism.Navigation;
using Serilog;
using ShoppingApi.Shared.DTO.DeliveryOptions;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Store;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Mobile.Core.Screens.Order.Details
{
    public class OrderDetailsViewModel : ViewModelBase
    {
        private readonly Lazy<OrderItemsListHelper> _orderItemHelper;
        /// <summary>
        /// Its GroupedOrderItems collection is shown directly when the view falls back to the order
        /// service's current order.
        /// </summary>
        private readonly Lazy<IOrderItemsListHelper> _liveOrderItemHelper;

        /// <summary>
        /// Services are held as Lazy and resolved only when the matching property below is first
        /// read.
        /// </summary>
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IScriptListService> _scriptGroupServiceFactory;
        private readonly Lazy<IStoreLookupService> _storeLookupService;

        /// <summary>
        /// Read from the navigation parameter of the same name; it decides whether the confirmation
        /// alert is shown and what Dismiss passes back.
        /// </summary>
        public bool IsSubmission;

        public IOrderItemsListHelper ScopeOrderItemHelper => _orderItemHelper.Value;
        public IOrderItemsListHelper LiveOrderItemHelper => _liveOrderItemHelper.Value;

        public IOrderService OrderService => _orderService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        public IUserService UserService => _userService.Value;

        public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;

        public IStoreLookupService StoreLookupService => _storeLookupService.Value;

        private MobileOrder _order;

        public MobileOrder Order {
            get => _order;
            set => RaiseAndSetIfChanged(ref _order, value);
        }
        
        /// <summary>
        /// Filled either by Bind in SetOrder, which writes the field without the setter, or by the
        /// setter with the live helper's collection.
        /// </summary>
        private ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind kind, string groupIdentifier), OrderItemViewModel, string>> _groupedOrderItems;

        public ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind kind, string groupIdentifier), OrderItemViewModel, string>> GroupedOrderItems
        {
            get => _groupedOrderItems;
            set => RaiseAndSetIfChanged(ref _groupedOrderItems, value);
        }

        public ReactiveUI.ReactiveCommand<Unit, Unit> DismissCommand { get; set; }

        public OrderDetailsViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<OrderItemsListHelper> orderItemHelper,
            Lazy<IOrderItemsListHelper> liveOrderItemHelper,
            Lazy<IOrderService> orderService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IUserService> userService, 
            Lazy<IStoreLookupService> storeLookupService, 
            Lazy<IScriptListService> scriptGroupServiceFactory) : base(
            loggerFactory, navigationServiceFactory)
        {
            _orderItemHelper = orderItemHelper;
            _liveOrderItemHelper = liveOrderItemHelper;
            _orderService = orderService;
            _mobileDialogService = mobileDialogService;
            _userService = userService;
            _storeLookupService = storeLookupService;
            _scriptGroupServiceFactory = scriptGroupServiceFactory;

            DismissCommand = CreateCommand(Dismiss);
        }
        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Fetched up front but only used for the alert header's given name when IsSubmission
            // is set.
            var userProfile = await UserService.GetCachedUserProfile();

            Order = parameters.GetValue<MobileOrder>(nameof(Order));
            IsSubmission = parameters.GetValue<bool>(nameof(IsSubmission));

            var storeId = parameters.GetValue<string>("StoreId");
            
            var orderNumber = parameters.GetValue<string>("PurchaseId")
                              // Fallback from old deeplinks
                              ?? parameters.GetValue<string>("OrderId");
            
            // A fetch happens only when no order object was passed and both identifiers are
            // present.
            if (Order is null && storeId is not null && orderNumber is not null)
            {
                Order = await OrderService.FetchExistingOrder(orderNumber, storeId, CancellationToken.None);
            }
            
            // Covers no order passed and none fetched, including a fetch that returned null; the
            // live helper's collection is reused instead of building a new pipeline.
            if (Order is null)
            {
                Order = OrderService.CurrentOrder;
                GroupedOrderItems = LiveOrderItemHelper.GroupedOrderItems;
            }
            else
            {
                SetOrder();
            }

            if (IsSubmission)
            {
                // Empty for collection orders, so the alert then runs straight from the acceptance
                // paragraph to the contact paragraphs.
                var deliveryMessages = await GetDeliveryMessagesForOrder(Order?.CollectionMethod);

                var header = "Thank you " + userProfile.Metadata.GivenName;
                // Paragraphs are separated by a blank line: order number, acceptance, any delivery
                // messages, then follow-up, contact and thanks.
                var message = string.Join(Environment.NewLine + Environment.NewLine, new[]
                {
                    $"Your order number is {Order.OrderNumber}",
                    $"Your order request has been received and sent to {Order.Store.StoreName}. Once the pharmacy has accepted and prepared your order, it will be made ready for {((Order.CollectionMethod == OrderConsignmentKind.Delivery) ? "delivery" : "collection")}.",

                }.Concat(deliveryMessages).Concat(new[]
                {
                    $"We will update you at each step and you can view your orders from your braraRen tab and purchase history.",
                    $"If you have any questions about your order please contact your pharmacy on {Order.Store.Phone} or {Order.Store.Email}",
                    $"Thank you for shopping with {Order.Store.StoreName}."
                }));

                var okText = "Done";

                // The alert is not awaited, so initialization finishes without waiting for the
                // user to press Done.
                var task = MobileDialogService.DisplayNativeAlertAsync(header, message, okText);
                task.FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Any kind other than Delivery, including null, yields an empty list. Otherwise the result
        /// is the response's general messages followed by those of options whose Kind matches the
        /// order's chosen delivery option, e.g. general [A] and a matching option with [B, C] give
        /// [A, B, C].
        /// </summary>
        private async Task<List<string>> GetDeliveryMessagesForOrder(OrderConsignmentKind? consignmentKind)
        {
            if (consignmentKind != OrderConsignmentKind.Delivery)
            {
                return new List<string>();
            }
            
            var deliveryZone = await StoreLookupService.GetDeliveryZoneForConsignment(Order.StoreId, Order.ShipTo!, CancellationToken.None);
            // When no delivery zone is found for the ship-to address, the literal "Unset" is sent
            // as the zone.
            var response = await OrderService.GetDeliveryOptions(Order.ShipTo, deliveryZone ?? "Unset", CancellationToken.None);

            return response.Messages.Concat(
                response.DeliveryOptions.Where(i => i.Kind == Order.DeliveryOption!.Kind).SelectMany(i => i.Messages))
                .Select(i => i.Message).ToList();
        }
        
        private void SetOrder()
        {
            //Setup helpers
            Func<OrderItemViewModel, bool> StatusFilter(Unit unit) => x => x is not NullOrderItemViewModel;

            var statusFilter = Observable.Return(Unit.Default)
                .Select(StatusFilter);

            // Keyed by qualified identifier, so two items with the same identifier occupy one slot
            // and the later one replaces the earlier.
            var sourceCache = new SourceCache<OrderItemViewModel, string>(x => x.Item.GetQualifiedIdentifier());

            // Groups are keyed by (kind, group name) and sorted with Ecom groups first, then the
            // default Medication group, then the rest; items inside a group sort by name
            // ascending. DisposeMany disposes group collections as they are removed, and the
            // subscription ends with Disposables.
            sourceCache.Connect()
                .Group(x => (kind: x.Item.GetCanonicalOrderItemKind(), groupIdentifier: x.GetGroupNameForItem()))
                .Transform(g => new ObservableGroupedCollection<(CanonicalOrderItemKind kind, string groupIdentifier),
                    OrderItemViewModel, string>(g, statusFilter,
                    Observable.Return(SortExpressionComparer<OrderItemViewModel>.Ascending(a => a.Item.Name))))
                .Sort(SortExpressionComparer<ObservableGroupedCollection<(CanonicalOrderItemKind kind, string
                    groupIdentifier), OrderItemViewModel, string>>.Descending(a =>
                        a.Key.kind == CanonicalOrderItemKind.Ecom)
                    .ThenByDescending(a => a.Key.groupIdentifier ==
                                           OrderItemExtensions.DefaultGroupNameForItemKind(
                                               CanonicalOrderItemKind.Medication)))
                .Bind(out _groupedOrderItems)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // Edit applies all changes as one change set. The cache was just created, so x.Items
            // is empty here.
            sourceCache.Edit(x =>
            {
                // Perform a diff to make sure we only affect the minimal amount of list items
                var diff = x.Items.ToList().Diff(Order.OrderItems, j => j.Item.GetQualifiedIdentifier(),
                    k => k.GetQualifiedIdentifier());

                foreach (var added in diff.Added)
                {
                    // EcommerceOrderItem gets an ecommerce view model; any other item type gets a
                    // prescription view model, which also needs the script list service.
                    x.AddOrUpdate(added switch
                    {
                        EcommerceOrderItem item => new EcommerceOrderItemViewModel(OrderService, NavigationService)
                            {Item = item, IsNewOrder = Order.IsNewOrder},
                        _ => new PrescriptionOrderItemViewModel(OrderService, NavigationService, ScriptListService)
                            {Item = added, IsNewOrder = Order.IsNewOrder}
                    });
                }

                foreach (var updated in diff.Updated)
                {
                    var (item1, item2) = updated;
                    // The existing view model is kept and only its Item is swapped, so bound rows
                    // stay in place.
                    item1.Item = item2;
                }

                foreach (var removed in diff.Removed)
                {
                    // Placeholder null view models are never removed from the cache.
                    if (removed is not NullOrderItemViewModel)
                    {
                        x.Remove(removed);
                    }
                }
            });

            // Needed because Bind assigned _groupedOrderItems directly, bypassing the setter's
            // change notification.
            RaisePropertyChanged(nameof(GroupedOrderItems));
        }

        private async Task Dismiss(CancellationToken arg)
        {
            // After a submission the previous screen is asked to switch to the DashboardPage tab;
            // otherwise empty parameters are passed.
            var a = IsSubmission
                ? new NavigationParameters
                {
                    {"TabNavigationRequest", new TabNavigationRequest("DashboardPage")}
                }
                : new NavigationParameters();

            await NavigationService.GoBackAsync(a, useModalNavigation: true, animated: true);
        }
    }
}
