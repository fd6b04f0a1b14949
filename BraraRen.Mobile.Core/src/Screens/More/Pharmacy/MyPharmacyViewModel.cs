/*
 * Loads the user's primary pharmacy for the pharmacy page and applies a new choice when the page
 * is navigated to with a store. Fetch reads the user profile and takes the first store flagged
 * Primary. It returns Unit when there is none, or else a new StoreProfileViewModel loaded for that
 * store id. GetFromCache only awaits the cached profile and returns a null store profile, which
 * the page ignores. SearchPharmacyCommand opens SelectStorePage in primary-store mode. When a
 * "Store" parameter arrives, OnNavigatedTo makes it primary, may reset the current order and runs
 * FetchCommand again.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.StoreLookup;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using OneOf;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Services.Order;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.DTO.User;

namespace BraraRen.Mobile.Core.Screens.More.Pharmacy
{
    public class MyPharmacyViewModel : ScreenStateViewModel<OneOf<StoreProfileViewModel, Unit>>, IRefreshOnSubsequentAppearances
    {
        /// <summary>
        /// The services are Lazy, so each one is resolved on first access through the properties
        /// below.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IOrderService> _orderService;
        /// <summary>
        /// Fetch calls the factory each time, so each result wraps its own StoreProfileViewModel.
        /// </summary>
        private readonly Func<StoreProfileViewModel> _storeProfileViewModelFactory;

        public IUserService UserService => _userService.Value;

        public IOrderService OrderService => _orderService.Value;
        
        public ReactiveCommand<Unit, Unit> SearchPharmacyCommand { get; set; }
        
        public MyPharmacyViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Func<StoreProfileViewModel> storeProfileViewModelFactory, 
            Lazy<IOrderService> orderService)
            : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _storeProfileViewModelFactory = storeProfileViewModelFactory;
            _orderService = orderService;

            SearchPharmacyCommand = CreateCommand(SearchPharmacy);
        }

        private async Task SearchPharmacy(CancellationToken arg)
        {
            // The header request gives the selection page the same More-style "Pharmacy" header as
            // this page.
            await NavigationService.NavigateAsync("SelectStorePage",
                new NavigationParameters
                {
                    { "SelectStoreContext", SelectStoreContext.PrimaryStore }
                }.WithHeaderRequest(new HeaderRequest(SelrefenDetailPageHeaderStyle.More, "Pharmacy")));
        }
        
        protected override async Task<OneOf<StoreProfileViewModel, Unit>> GetFromCache()
        {
            // The profile result is discarded. The cast to StoreProfileViewModel picks the T0
            // conversion, since a bare null would fit both OneOf cases.
            await UserService.GetCachedUserProfile();
            return (StoreProfileViewModel)null!;
        }

        protected override async Task<OneOf<StoreProfileViewModel, Unit>> Fetch(CancellationToken arg)
        {
            var userProfile = await UserService.FetchUserProfile(false, arg);

            // If several stores are flagged Primary, the first one wins; if none are, Fetch
            // returns Unit so the page shows the prompt.
            var primaryStore = userProfile.Stores.FirstOrDefault(x => x.Primary);

            if (primaryStore == null)
            {
                // No primary store
                return Unit.Default;
            }

            var storeId = primaryStore.StoreId;

            var spvm = _storeProfileViewModelFactory();

            spvm.StoreId = storeId;

            // After this await the method only returns spvm, so it does not need to resume on the
            // original context.
            await spvm.FetchStoreProfile().ConfigureAwait(false);
            
            return spvm;
        }

        /// <summary>
        /// The method is async void, so any exception it throws cannot be observed by the caller;
        /// everything after the base call is therefore wrapped in try/catch.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // When no store value is present, nothing beyond the base call happens.
                var store = parameters.GetValue<StoreStubDTO?>("Store");

                if (store != null)
                {
                    await UserService.SetPrimaryStore(new SetPrimaryStoreRequestDTO { StoreIdentifier = store.StoreId });

                    var order = OrderService.CurrentOrder;

                    bool hasOrder = order != null && order.OrderItems.Any();

                    // An order that holds items is kept even when it belongs to another store. A
                    // new order is created when there is none, or when the current one is empty
                    // and belongs to a different store. Example: an empty order at store 5 with
                    // new store 7 is cleared, while an order with two items at store 5 is kept.
                    // The refetch after this runs in either case.
                    if (order == null || (!hasOrder && order.StoreId != store.StoreId))
                    {
                        // Invalidate previous order
                        await OrderService.ClearOrder(createNewOrder: true, store);
                    }

                    // Refetch after setting primary store, so we can show the new selection
                    FetchCommand.Execute().Subscribe();
                }
            }
            catch (Exception e)
            {
                // A failure in SetPrimaryStore or ClearOrder skips the refetch, so the page keeps
                // showing the previous store.
                Logger.Error(e, "Error setting primary store");
            }
        }
    }
}
