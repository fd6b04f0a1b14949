/*
 * Loads the customer's addresses from the user profile: GetFromCache reads the cached profile and
 * Fetch requests a fresh one. Each new Data value is turned into an empty list if null, observed
 * on the constructor's synchronization context, and merged into a SourceCache keyed by
 * CustomerAddressId. That cache is bound to the read-only Addresses collection the page shows. The
 * create and edit commands open AddOrEditMyAddressPage, with edit passing the address under
 * "Address". When the page is navigated to with parameters, a "RemoveAddress" entry is dropped
 * locally at once and a fetch follows.
 */
using DynamicData;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.More.Address
{
    public class MyAddressViewModel : ScreenStateViewModel<List<CustomerAddressDTO>>, IRefreshOnSubsequentAppearances
    {
        private readonly Lazy<IUserService> _userService;
        /// <summary>
        /// The key is CustomerAddressId, so an incoming address with an id already in the cache
        /// replaces the stored one instead of adding a duplicate.
        /// </summary>
        private readonly SourceCache<CustomerAddressDTO, string> _sourceCache = new SourceCache<CustomerAddressDTO, string>(x => x.CustomerAddressId);
        private readonly ReadOnlyObservableCollection<CustomerAddressDTO> _addresses;

        public IUserService UserService => _userService.Value;

        public ReadOnlyObservableCollection<CustomerAddressDTO> Addresses => _addresses;

        public ReactiveCommand<Unit, Unit> CreateAddressCommand { get; set; }
        public ReactiveCommand<CustomerAddressDTO, Unit> EditAddressCommand { get; set; }


        public MyAddressViewModel(Lazy<Serilog.ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService) : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            CreateAddressCommand = CreateCommand(CreateAddress);
            EditAddressCommand = CreateCommand<CustomerAddressDTO>(EditAddress);

            // Bind assigns _addresses here and keeps it in step with the cache. Subscribe starts
            // the pipeline, and DisposeWith ends it along with the view model.
            _sourceCache.Connect()
                .Bind(out _addresses)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // SynchronizationContext.Current is read at construction, so merges run on the thread
            // that built the view model, where the bound collection is observed.
            this.WhenAnyValue(x => x.Data)
                .Select(x => x ?? new List<CustomerAddressDTO>())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(MergeResults)
                .DisposeWith(Disposables);
        }

        private Task CreateAddress(CancellationToken arg)
        {
            return NavigationService.NavigateAsync("AddOrEditMyAddressPage");
        }


        protected override async Task<List<CustomerAddressDTO>> GetFromCache()
        {
            var result = await UserService.GetCachedUserProfile();
            // The cached profile's addresses are copied into a new list, so merging never holds
            // the profile's own collection.
            return result.Addresses.ToList();
        }

        protected override async Task<List<CustomerAddressDTO>> Fetch(CancellationToken arg)
        {
            var result = await UserService.FetchUserProfile(false, arg);
            return result.Addresses;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // With no parameters the method returns right after the base call, so neither a
            // removal nor a refetch happens.
            if (!parameters.Any())
            {
                return;
            }

            var removeAddress = parameters.GetValue<CustomerAddressDTO>("RemoveAddress");
            if (removeAddress != null)
            {
                // The match is by id, because the passed address is compared by CustomerAddressId,
                // not by reference to an item in the cache.
                var localAddress = _sourceCache.Items.FirstOrDefault(x => x.CustomerAddressId == removeAddress.CustomerAddressId);
                if (localAddress != null)
                {
                    _sourceCache.Remove(localAddress);
                }
            }
            // After any navigation that carries parameters, FetchCommand reloads the list. The new
            // Data is then merged over the locally pruned cache.
            Observable.Return(Unit.Default).InvokeCommand(FetchCommand);
        }


        protected Task EditAddress(CustomerAddressDTO address, CancellationToken arg)
        {
            return NavigationService.NavigateAsync("AddOrEditMyAddressPage", new NavigationParameters{
                { "Address", address }
            });
        }

        /// <summary>
        /// Compares the current Addresses with the new list by CustomerAddressId and applies the
        /// result in one cache edit. Added items go to AddOrUpdate, removed items to Remove, and
        /// changed items have their new instance AddOrUpdated. For example, if the cache holds A
        /// and B and the new list holds A' and C, then B is removed, C is added and A is replaced
        /// by A'.
        /// </summary>
        private void MergeResults(List<CustomerAddressDTO> addresses)
        {
            var diff = Addresses.Diff(addresses,
                c => c.CustomerAddressId,
                c => c.CustomerAddressId);

            _sourceCache.Edit(x =>
            {
                diff.Apply(Addresses,
                    (ms, p) => x.AddOrUpdate(p),
                    (ms, m) => x.Remove(m),
                    (ms, old, nu) => x.AddOrUpdate(nu));
            });
        }
    }
}
