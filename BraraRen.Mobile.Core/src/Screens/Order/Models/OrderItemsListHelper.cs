/*
 * Keeps a grouped, sorted list of cart item view models in step with an order. A DynamicData cache
 * keyed by each item's qualified identifier feeds a pipeline. The pipeline groups rows by item
 * kind and group name, hides placeholder rows, sorts rows by name and orders the groups. When a
 * new current order arrives, or SetOrder is called, the cache is diffed against the order's items.
 * The cache then adds, updates or removes view models in one edit. The pipeline and the order
 * subscription are tied to the supplied CompositeDisposable.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.DTO.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Order.Models;

public class OrderItemsListHelper : ServiceBase<OrderItemsListHelper>, IOrderItemsListHelper, IRegisterAsSelf
{
    private readonly Lazy<IOrderService> _orderService;
    private readonly Lazy<IScriptListService> _scriptGroupServiceFactory;
    protected CompositeDisposable Disposables;
    /// <summary>
    /// The key is read from Item when a view model is added, so a second view model with the same
    /// qualified identifier replaces the first.
    /// </summary>
    private readonly SourceCache<OrderItemViewModel, string> _sourceCache = new(x => x.Item.GetQualifiedIdentifier());
    private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> _groupedOrderItems;
    public IOrderService OrderService => _orderService.Value;
    public INavigationService NavigationService { get; }

    public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;

    public ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> GroupedOrderItems => _groupedOrderItems;

    public OrderItemsListHelper(Lazy<ILogger> loggerFactory, Lazy<IOrderService> orderService,
        CompositeDisposable disposables, INavigationService navigationService,
        Lazy<IScriptListService> scriptGroupServiceFactory,
        bool includeEmptySectionHeaders = true, bool observeCurrentOrder = true) : base(loggerFactory)
    {
        // The Unit argument is ignored, and the filter always excludes NullOrderItemViewModel
        // instances.
        Func<Unit, Func<OrderItemViewModel, bool>> StatusFilter = (unit) => (x) => (x is not NullOrderItemViewModel);
        {
            Disposables = disposables;
            _orderService = orderService;
            NavigationService = navigationService;
            _scriptGroupServiceFactory = scriptGroupServiceFactory;
            var statusFilter = (
                from status in Observable.Return(Unit.Default)
                select StatusFilter(status));

            // Sorting on a boolean in descending order puts true first. E-commerce groups
            // therefore come first, then groups named with the medication default group name, then
            // the rest. DisposeMany disposes each group's collection when the group disappears.
            _sourceCache
                .Connect()
                .Group(x => (x.Item.GetCanonicalOrderItemKind(), x.GetGroupNameForItem()))
                .Transform(g => new ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>(
                    g, 
                    statusFilter,
                    Observable.Return(
                        SortExpressionComparer<OrderItemViewModel>.Ascending(a => a.Item.Name)
                    )
                ))
                .Sort(SortExpressionComparer<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>>.Descending(a => a.Key.Item1 == CanonicalOrderItemKind.Ecom).ThenByDescending(a => a.Key.Item2 == CanonicalOrderItemKind.Medication.DefaultGroupNameForItemKind()))
                .Bind(out _groupedOrderItems)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);
        }

        // Prepopulate the collection with empty elements to force headers. We will remove these later.
        if (includeEmptySectionHeaders)
        {
            // Because these placeholders are filtered out of their groups, the "ecommerce" and
            // "paper_script" groups exist from the start but show no rows.
            _sourceCache.Edit(x =>
            {
                x.AddOrUpdate(new NullOrderItemViewModel(OrderService)
                {
                    Item = new OrderItem { Source = "ecommerce" }
                });
                x.AddOrUpdate(new NullOrderItemViewModel(OrderService)
                {
                    Item = new OrderItem { Source = "paper_script" }
                });
            });
        }

        // Keep updating the cart whenever a new order is loaded
        if (observeCurrentOrder)
        {
            // SynchronizationContext.Current is captured at construction and must not be null, so
            // the helper has to be built on a thread that has a context, and updates are handled
            // there.
            this.WhenAnyValue(x => x.OrderService.CurrentOrder).ObserveOn(SynchronizationContext.Current!)
                .SelectMany(async x => await OnUpdatedOrder(x))
                .Subscribe()
                .DisposeWith(Disposables);
        }
    }

    /// <summary>
    /// Returns Unit so it can be used directly inside SelectMany.
    /// </summary>
    private async Task<Unit> OnUpdatedOrder(MobileOrder? order)
    {
        // Don't update the cart when there is no current order
        if (order == null)
            return Unit.Default;

        _sourceCache.Edit(x =>
        {
            // View models are matched to order items by qualified identifier. Added holds order
            // items without a view model, Updated pairs a view model with its item, and Removed
            // holds view models whose item is gone.
            var diff = x.Items.ToList().Diff(order.OrderItems, m => m.Item.GetQualifiedIdentifier(),
                n => n.GetQualifiedIdentifier());

            foreach (var item in diff.Added)
            {
                // The most specific match wins. Any item that is not e-commerce, photo script or
                // NDSS becomes a prescription view model, and each new view model takes the
                // order's IsNewOrder flag.
                var i = item switch
                {
                    EcommerceOrderItem r => (OrderItemViewModel)new EcommerceOrderItemViewModel(OrderService, NavigationService) { Item = r, IsNewOrder = order.IsNewOrder },
                    PhotoScriptOrderItem r => new PhotoScriptOrderItemViewModel(OrderService, NavigationService, false) { Item = r, IsNewOrder = order.IsNewOrder },
                    NdssOrderItem r => new NdssOrderItemViewModel(OrderService, NavigationService) { Item = r, IsNewOrder = order.IsNewOrder },
                    _ => new PrescriptionOrderItemViewModel(OrderService, NavigationService, ScriptListService) { Item = item, IsNewOrder = order.IsNewOrder }
                };
                x.AddOrUpdate(i);
            }

            foreach (var (i, item) in diff.Updated)
            {
                // The existing view model is kept and only its Item is replaced, so its cache key
                // and position in its group stay the same.
                i.Item = item;
            }

            foreach (var item in diff.Removed)
            {
                // Placeholders never match an order item, so skipping them here keeps the header
                // groups in place.
                if (item is not NullOrderItemViewModel)
                    x.Remove(item);
            }

        });

        return Unit.Default;
    }

    /// <summary>
    /// Lets callers push an order by hand, for example when the helper was built with
    /// observeCurrentOrder set to false.
    /// </summary>
    public Task SetOrder(MobileOrder? order) => OnUpdatedOrder(order);
}
