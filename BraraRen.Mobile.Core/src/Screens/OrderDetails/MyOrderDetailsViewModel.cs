/*
 * A screen view model that loads order history after navigation and tracks the screen's loading
 * state. Its services are held as lazy wrappers and resolved when their properties are first read.
 * InitializeAsync runs base initialization, awaits the cached user profile, reads "OrderId" and
 * "StoreId" from the navigation parameters, and then starts Fetch without awaiting it. Fetch moves
 * State from Fetching to Success or Error.
 */
#nullable enable
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Navigation;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.User;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.OrderDetails
{
    public class MyOrderDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy wrappers defer creating each service until its property is first read.
        /// </summary>
        private readonly Lazy<OrderItemsListHelper> _orderItemHelper;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IUserService> _userService;

        /// <summary>
        /// Exposes the concrete helper through its interface and creates it on first access.
        /// </summary>
        public IOrderItemsListHelper ScopeOrderItemHelper => _orderItemHelper.Value;
        public IOrderService OrderService => _orderService.Value;
        public IUserService UserService => _userService.Value;

        public string? OrderId { get; set; }

        public string? StoreId { get; set; }

        private MobileOrder? _order;
        public MobileOrder? Order
        {
            get => _order;
            set => RaiseAndSetIfChanged(ref _order, value);
        }

        private ScreenState _state;
        public ScreenState State
        {
            get => _state;
            set => RaiseAndSetIfChanged(ref _state, value);
        }

        private ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> _groupedOrderItems;
        public ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> GroupedOrderItems 
        {
            get => _groupedOrderItems;
            set => RaiseAndSetIfChanged(ref _groupedOrderItems, value);
        }

        public MyOrderDetailsViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<OrderItemsListHelper> orderItemHelper,
            Lazy<IOrderService> orderService,
            Lazy<IUserService> userService) : base(loggerFactory, navigationServiceFactory)
        {
            _orderItemHelper = orderItemHelper;
            _orderService = orderService;
            _userService = userService;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // This is awaited before the parameters are read, so the profile lookup has finished
            // before Fetch starts.
            await UserService.GetCachedUserProfile();

            OrderId = parameters.GetValue<string>("OrderId");
            StoreId = parameters.GetValue<string>("StoreId");

            // Not awaited, so InitializeAsync returns while Fetch is still running. Fetch catches
            // its own exceptions and reports them through State.
            Fetch().FireAndForgetSafeAsync();
        }

        public async Task Fetch()
        {
            State = ScreenState.Fetching;
            try
            {
                var orderTask = OrderService.GetOrderHistory();
                // The delay runs alongside the request, and WhenAll waits for both. Fetching
                // therefore lasts at least one second: a 200 ms response still shows Fetching for
                // the full second.
                var delayTask = Task.Delay(TimeSpan.FromSeconds(1));
                await Task.WhenAll(orderTask, delayTask);
                // Result does not block here because WhenAll has already completed orderTask.
                var orderResponse = orderTask.Result;
                State = ScreenState.Success;
            }
            catch (Exception e)
            {
                // Any exception from GetOrderHistory that WhenAll rethrows lands here, is logged,
                // and moves State to Error.
                Logger.Error(e, "Couldn't fetch Order");
                State = ScreenState.Error;
            }
        }
    }
}
