/*
 * Drives the onboarding step where the user picks a store. Text typed into SearchText is looked up
 * as a suburb or postcode, and a chosen suburb or the device's last known location becomes a
 * SearchFocus whose coordinates drive a store search within 50 km. Reactive pipelines built in the
 * constructor link these properties to the search commands and keep only the latest result of each
 * search. Tapping a store toggles its selection, reports the store id through the optional
 * callback and enables the external Continue button only for stores offering online shopping.
 * Tapping Continue on a newly created account also saves the chosen store as the primary store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore.Models;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using BraraRen.Mobile.Core.Services.StoreLookup;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Style;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore
{
    public class SelectStoreContentViewModel : ViewModelBase, IControlExternalProceedButton, ISetSceneItemResponse, ISceneItemOnAppearing
    {
        /// <summary>
        /// Optional callback given the chosen store id, or null when the selection is cleared; it
        /// may itself be null, so it is invoked with ?.
        /// </summary>
        private readonly Action<string> _onSelectionMade;
        /// <summary>
        /// Optional onboarding context; only its AccountStatus is read, to decide whether tapping
        /// Continue saves the store to the profile.
        /// </summary>
        private OnboardingState _onboardingState;

        public bool IsAndroid => Device.RuntimePlatform == Device.Android;

        private string _searchText;

        /// <summary>
        /// Bound to the search box; each change feeds the suburb-search pipeline unless a suburb is
        /// already selected or the text is the placeholder written by UseLocation.
        /// </summary>
        public string SearchText
        {
            get => _searchText; set
            {
                RaiseAndSetIfChanged(ref _searchText, value);
            }
        }

        private SuburbDTO _selectedSuburb;
        /// <summary>
        /// Set by OnSuburbSelected and not cleared in this class; while it is non-null, typed text
        /// does not trigger suburb searches.
        /// </summary>
        public SuburbDTO SelectedSuburb { get => _selectedSuburb; set => RaiseAndSetIfChanged(ref _selectedSuburb, value); }

        private SearchFocus _searchFocus;

        /// <summary>
        /// Centre point for store searches; each new value, from a suburb or from the device
        /// location, reruns the store search.
        /// </summary>
        public SearchFocus SearchFocus

        {
            get => _searchFocus;
            set => RaiseAndSetIfChanged(ref _searchFocus, value);
        }

        private List<SuburbDTO> _currentSuburbs;

        /// <summary>
        /// Latest suburb results: null after blank input, empty after a failed lookup.
        /// </summary>
        public List<SuburbDTO> CurrentSuburbs
        {
            get => _currentSuburbs;
            set => RaiseAndSetIfChanged(ref _currentSuburbs, value);
        }

        private List<Selectable<StoreStubDTO>> _currentStores;

        /// <summary>
        /// Store results wrapped so that each can carry a Selected flag; the list is replaced on
        /// every store search.
        /// </summary>
        public List<Selectable<StoreStubDTO>> CurrentStores
        {
            get => _currentStores;
            set => RaiseAndSetIfChanged(ref _currentStores, value);
        }

        private StoreStubDTO _selectedStore;

        public StoreStubDTO SelectedStore { get => _selectedStore; set => RaiseAndSetIfChanged(ref _selectedStore, value); }

        private bool _showAllStores;
        private bool _showShowMore;

        /// <summary>
        /// Setting this to true reruns the store search, because the store pipeline watches it
        /// together with SearchFocus.
        /// </summary>
        public bool ShowAllStores
        {
            get => _showAllStores;
            set => RaiseAndSetIfChanged(ref _showAllStores, value);
        }

        /// <summary>
        /// True only when a search found more than 10 stores and the list is still trimmed.
        /// </summary>
        public bool ShowShowMore
        {
            get => _showShowMore;
            set => RaiseAndSetIfChanged(ref _showShowMore, value);
        }

        /// <summary>
        /// Holds what the user had typed before a suburb pick overwrote SearchText.
        /// </summary>
        public string StashedQuery { get; set; }

        /// <summary>
        /// Services are wrapped in Lazy and resolved on first use through the properties below.
        /// </summary>
        private readonly Lazy<IStoreLookupService> _storeLookupServiceFactory;
        private readonly Lazy<IMobileDialogService> _dialogServiceFactory;
        private readonly Lazy<IUserService> _userServiceFactory;
        private readonly Lazy<IGoCodeService> _goCodeServiceFactory;
        private readonly Lazy<IGeolocation> _geolocationFactory;

        protected IStoreLookupService StoreLookupService => _storeLookupServiceFactory.Value;

        public IMobileDialogService DialogService => _dialogServiceFactory.Value;

        protected IUserService UserService => _userServiceFactory.Value;

        protected IGoCodeService GoCodeService => _goCodeServiceFactory.Value;

        protected IGeolocation Geolocation => _geolocationFactory.Value;

        public ReactiveCommand<Unit, Unit> UseLocationCommand { get; set; }
        public ReactiveCommand<string, List<SuburbDTO>> SearchSuburbsCommand { get; set; }

        public ReactiveCommand<SearchFocus, List<StoreStubDTO>> SearchStoresCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ShowMoreCommand { get; set; }
        /// <summary>
        /// Description given to a location-based SearchFocus; it differs from the "Current
        /// Location" text that UseLocation writes into SearchText.
        /// </summary>
        public string CurrentLocation = "your location";

        public SelectStoreContentViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IStoreLookupService> storeLookupServiceFactory,
            Lazy<IMobileDialogService> dialogServiceFactory,
            Lazy<IUserService> userServiceFactory,
            Lazy<IGoCodeService> goCodeServiceFactory,
            Lazy<IGeolocation> geolocationFactory,
            OnboardingState onboardingState = null,
            Action<string> onSelectionMade = null
            ) : base(loggerFactory, navigationServiceFactory)
        {
            _onSelectionMade = onSelectionMade;
            _storeLookupServiceFactory = storeLookupServiceFactory;
            _dialogServiceFactory = dialogServiceFactory;
            _userServiceFactory = userServiceFactory;
            _onboardingState = onboardingState;
            _goCodeServiceFactory = goCodeServiceFactory;
            _geolocationFactory = geolocationFactory;

            UseLocationCommand = CreateCommand(UseLocation);
            SearchSuburbsCommand = CreateCommand<string, List<SuburbDTO>>(DoSuburbSearch);
            SearchStoresCommand = CreateCommand<SearchFocus, List<StoreStubDTO>>(DoStoreSearch);
            ShowMoreCommand = CreateCommand(ShowMore);

            // WhenAnyValue also emits the initial value. Switch keeps only the newest search, so a
            // slow earlier lookup cannot overwrite the results for newer text. The "Current
            // Location" check stops UseLocation's placeholder from being searched as a suburb.
            this.WhenAnyValue(x => x.SearchText)
                .Where(_ => SelectedSuburb == null && SearchText != "Current Location")
                .Select(x => SearchSuburbsCommand.Execute(x))
                .Switch()
                .Subscribe(x => CurrentSuburbs = x);



            // Fires when either the focus or ShowAllStores changes, so Show more repeats the
            // search for the same focus without trimming. ObserveOn posts to the synchronization
            // context captured when the view model is constructed, and Switch drops results from
            // superseded searches.
            this.WhenAnyValue(x => x.SearchFocus, x => x.ShowAllStores)
                .ObserveOn(SynchronizationContext.Current)
                .Select(x => SearchStoresCommand.Execute(x.Item1))
                .Switch()
                .Subscribe(x => CurrentStores = Selectable.FromItems(x));

            // Nothing is pushed until a proceed button controller is assigned; after that, the
            // state is recomputed whenever the controller or the selected store changes. Continue
            // is enabled only for a selected store with online shopping available, the same rule
            // as GetDesiredState.
            this.WhenAnyValue(x => x.SelectedStore, x => x.ProceedButtonStateController)
                .Where(x => x.Item2 != null)
                .Select(x => x.Item1)
                .Select(x => x != null && x.OnlineShoppingAvailable ? new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue") : new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Continue"))
                .Subscribe(x => { ProceedButtonStateController.SetState(x); });
        }

        /// <summary>
        /// When GoCodeService holds an entry for "C", the step is skipped through SetResponse,
        /// which must already be assigned.
        /// </summary>
        public async Task OnAppearing()
        {
            if (GoCodeService.Peek("C") != null)
            {
                await SetResponse(SceneRunnerDirectionInput.Skip);
            }
        }

        /// <summary>
        /// Only flips the flag; the store pipeline reacts by searching again without the 10-store
        /// limit.
        /// </summary>
        private Task ShowMore(CancellationToken arg)
        {
            ShowAllStores = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uses the last known location rather than requesting a fresh fix. SearchText is set
        /// before SearchFocus so the placeholder is already in place when the store search starts.
        /// A null location or any failure ends in a dialog instead.
        /// </summary>
        private async Task UseLocation(CancellationToken arg)
        {
            Logger.Information("Use location");
            try
            {
                var l = await Geolocation.GetLastKnownLocationAsync();
                if (l != null)
                {
                    SearchText = "Current Location";
                    SearchFocus = new SearchFocus
                        {Lat = l.Latitude, Lng = l.Longitude, Description = CurrentLocation};
                }
                else
                {
                    await UnableToDetermineLocation();
                }

            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when attempting to get location");
                // A missing permission gets its own message; every other error shows the generic
                // location-failure dialog.
                if (e is PermissionException)
                {
                    await PermissionsNotEnabled();
                }
                else
                {
                    await UnableToDetermineLocation();
                }
            }
        }



        private Task PermissionsNotEnabled()
        {
            return DialogService.DisplayNativeAlertAsync("Location permissions not granted","Enable braraRen to access your location or enter a postcode or suburb instead", "Ok");
        }
        private Task UnableToDetermineLocation()
        {
            return DialogService.DisplayNativeAlertAsync("Unable to determine location","We weren't able to determine your location. Please enter a postcode or suburb instead", "Ok");
        }


        /// <summary>
        /// Trims the query first; blank or null input returns null without sending a request. Any
        /// failure is logged and yields an empty list, so the pipeline keeps running.
        /// </summary>
        private async Task<List<SuburbDTO>> DoSuburbSearch(string x, CancellationToken canceller)
        {
            x = x?.Trim();
            if (string.IsNullOrWhiteSpace(x)) return null;
            try
            {
                var result = await StoreLookupService.GetSuburbs(new GetSuburbsRequestDTO{SuburbOrPostcode = x}, canceller);
                return result.Results;
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when attempting to search stores");
                return new List<SuburbDTO>();
            }

        }

        /// <summary>
        /// Returns null when there is no focus. Searches 50 km around the focus. With ShowAllStores
        /// false and, say, 14 results, ShowShowMore becomes true and only the first 10 are
        /// returned; after Show more, the same search returns all 14 and ShowShowMore becomes
        /// false. Failures are logged and yield an empty list.
        /// </summary>
        private async Task<List<StoreStubDTO>> DoStoreSearch(SearchFocus x, CancellationToken canceller)
        {
            if (x == null) return null;
            try
            {
                var result = await StoreLookupService.GetStores(new GetStoresRequestDTO{Lat = x.Lat, Lng = x.Lng, RangeInKilometres = 50}, canceller);
                ShowShowMore = result.Results.Count > 10 && !ShowAllStores;
                if (!ShowAllStores) result.Results = result.Results.Take(10).ToList();

                Logger.Information("{@Stores}", result.Results); //NOT A BUG, expands obj
                return result.Results;
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when attempting to search stores");
                return new List<StoreStubDTO>();
            }
        }


        /// <summary>
        /// SelectedSuburb is set first so that the following SearchText change (name, state and
        /// postcode) does not start another suburb search. The new SearchFocus then triggers a
        /// store search at the suburb's coordinates.
        /// </summary>
        public async Task OnSuburbSelected(SuburbDTO suburb)
        {
            SelectedSuburb = suburb;
            StashedQuery = SearchText;
            SearchText = $"{suburb.Name} {suburb.State} {suburb.Postcode}";
            SearchFocus = new SearchFocus{Lat = suburb.Lat, Lng = suburb.Lng, Description = suburb.Display};
            Logger.Information("{Suburb}", suburb);
        }

        /// <summary>
        /// Toggles selection across the current list: the tapped store flips and every other store
        /// is cleared. Example: with A selected, tapping B clears A and selects B, reporting B's
        /// id; tapping B again clears it, sets SelectedStore to null and reports null. Stores that
        /// were not tapped never change SelectedStore.
        /// </summary>
        public async Task OnStoreSelected(StoreStubDTO item)
        {
            Logger.Information("Store {@Store}", item);
            foreach (var currentStore in CurrentStores)
            {
                currentStore.Selected = currentStore.Item == item && !currentStore.Selected;
                if (currentStore.Selected)
                {
                    SelectedStore = item;
                    _onSelectionMade?.Invoke(item.StoreId);
                }
                else if(currentStore.Item == item)
                {
                    SelectedStore = null;
                    _onSelectionMade?.Invoke(null);
                }

            }
        }

        /// <summary>
        /// Enabled only when a store is selected and offers online shopping, the same rule as the
        /// constructor's button pipeline.
        /// </summary>
        public SelrefenButtonState GetDesiredState() => SelectedStore is {OnlineShoppingAvailable: true} ?
            new SelrefenButtonState(SelrefenButtonStyle.Primary, "Continue") :
            new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Continue");

        private IExternalProceedButtonStateController _proceedButtonStateController;
        /// <summary>
        /// Assigned from outside; assigning it starts the button-state updates in the constructor
        /// pipeline.
        /// </summary>
        public IExternalProceedButtonStateController ProceedButtonStateController
        {
            get => _proceedButtonStateController;
            set => RaiseAndSetIfChanged(ref _proceedButtonStateController, value);
        }

        /// <summary>
        /// Saves only for an account created in this onboarding run, and only when a store is
        /// selected; otherwise it does nothing.
        /// </summary>
        private void SavePreferenceIfNeeded()
        {
            if (_onboardingState?.AccountStatus == ContinueExternalAuthenticationOutcomeKind.AccountCreated)
            {
                if (SelectedStore is {} s)
                {
                    // Not awaited, so the network calls do not delay the Continue tap.
                    SetStoreAndUpdateProfile(s).FireAndForgetSafeAsync();
                }
            }
        }
        /// <summary>
        /// The profile is fetched after the primary store is set, so the fetched profile can
        /// include the new store.
        /// </summary>
        private async Task SetStoreAndUpdateProfile(StoreStubDTO s)
        {
            await UserService.SetPrimaryStore(new SetPrimaryStoreRequestDTO
            {
                StoreIdentifier = s.StoreId
            });
            await UserService.FetchUserProfile();

        }

        /// <summary>
        /// Always lets navigation continue, starting the save in the background when it applies.
        /// </summary>
        public Task<ExternalProceedButtonInterceptOutcome> OnEnabledButtonTap()
        {
            SavePreferenceIfNeeded();
            return Task.FromResult(ExternalProceedButtonInterceptOutcome.Continue);
        }

        /// <summary>
        /// Set from outside; OnAppearing passes it a skip direction.
        /// </summary>
        public Func<object, Task> SetResponse { get; set; }
    }
}
