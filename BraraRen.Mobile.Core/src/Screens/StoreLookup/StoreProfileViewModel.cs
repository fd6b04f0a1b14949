/*
 * Backs the store profile screen. InitializeAsync reads the store id, an optional store stub and a
 * modal flag from the navigation parameters, then starts FetchStoreProfile without waiting for it.
 * The fetch replaces Store with the service's full record and fills TradingHours, which holds
 * either a list of day hours or a string, and the public-holiday flag. The directions and call
 * commands read the Store field, so they need Store to have been set by navigation or by the
 * fetch. Back navigation pops the page when it was opened modally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.StoreLookup.Extensions;
using BraraRen.Mobile.Core.Screens.StoreLookup.Models;
using BraraRen.Mobile.Core.Services.StoreLookup;
using OneOf;
using Prism.Navigation;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using DTOStoreLookup = BraraRen.DTO.StoreLookup;

namespace BraraRen.Mobile.Core.Screens.StoreLookup
{
    
    public partial class StoreProfileViewModel : ObservableViewModelBase
    {
        /// <summary>
        /// Each service is resolved on first use of the matching property below.
        /// </summary>
        private readonly Lazy<IStoreLookupService> _storeLookupService;
        private readonly Lazy<IPhoneDialer> _phoneDialer;
        private readonly Lazy<IMap> _map;

        public IStoreLookupService StoreLookupService => _storeLookupService.Value;
        public IPhoneDialer PhoneDialer => _phoneDialer.Value;
        public IMap Map => _map.Value;

        public StoreProfileViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory,
            Lazy<IStoreLookupService> storeLookupService,
            Lazy<IMap> map, Lazy<IPhoneDialer> phoneDialer) :
            base(loggerFactory, navigationServiceFactory)
        {
            _storeLookupService = storeLookupService;
            _phoneDialer = phoneDialer;
            _map = map;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // StoreId is what the fetch looks up; Store is only assigned when the caller passed a
            // stub, which then fills the screen until the fetch replaces it.
            StoreId = parameters.GetValue<string>(nameof(StoreId));
            if (parameters.ContainsKey(nameof(Store)))
            {
                Store = parameters.GetValue<DTOStoreLookup.StoreStubDTO>(nameof(Store));
            }

            // When the key is absent the flag stays false, and GoBackImpl uses the base back
            // navigation.
            if (parameters.ContainsKey("useModalNavigation"))
            {
                useModalNavigation = parameters.GetValue<bool>("useModalNavigation");
            }

            // Not awaited, so initialisation completes before the profile arrives.
            FetchStoreProfile().FireAndForgetSafeAsync();
        }
        private bool useModalNavigation;
        protected override async System.Threading.Tasks.Task GoBackImpl()
        {
            if (useModalNavigation)
            {
                await PopImpl();
            }
            else
            {
                await base.GoBackImpl();
            }
        }

        [ObservableProperty]
        private string _storeId;

        [ObservableProperty]
        private DTOStoreLookup.StoreStubDTO _store;

        [ObservableProperty]
        private OneOf<List<DayTradingHour>, string> _tradingHours;

        [ObservableProperty]
        private bool _closedOnPublicHolidays;

        public async Task FetchStoreProfile()
        {
            // Every value here comes from the fetched record, not the navigation stub;
            // TradingHours is built by GetMergedTradingHours from that record.
            var storeProfile = await StoreLookupService.FetchStoreProfile(StoreId);
            DTOStoreLookup.GetStoreResponseDTO store = storeProfile;
            Device.InvokeOnMainThreadAsync(() => Store = store.Store);

            TradingHours = store.Store.GetMergedTradingHours();
            ClosedOnPublicHolidays = store.Store.ClosedOnPublicHolidays;
        }

        [RelayCommand]
        public async Task GetDirections()
        {
            // Reads the backing field, so Store must be non-null when the command runs.
            await Map.OpenAsync(_store.Lat, _store.Lng, new MapLaunchOptions
            {
                Name = _store.StoreName,
                NavigationMode = Xamarin.Essentials.NavigationMode.Default
            });
        }

        [RelayCommand]
        public async Task CallStore()
        {
            // The number comes from the current Store, so it reflects the fetched record once the
            // fetch has assigned it.
            PhoneDialer.Open(_store.Phone);
        }
    }
}
