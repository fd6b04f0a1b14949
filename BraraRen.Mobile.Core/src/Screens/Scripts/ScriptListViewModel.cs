/*
 * Backs a screen that lists a customer's prescriptions grouped by patient, and NDSS products
 * grouped by customer. Data comes in through DoGetFromCache or DoFetch, which set Scripts and then
 * call ProcessScriptsResponse on the main thread. That step works out which dependants have
 * nothing to show, then diffs the prescriptions and products into two DynamicData source caches.
 * Pipelines built in the constructor turn those caches into the bound GroupedMeds and
 * GroupedNdssProducts collections. ListMode, CollapsedCustomerIds and SortBy drive filtering and
 * sorting reactively. The commands handle navigation, adding items to the order and changing
 * store.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Screens.Scripts.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Ndss;
using BraraRen.Mobile.Core.Screens.Scripts.Ndss;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.TokenLookup;
using Microsoft.IdentityModel.Tokens;
using NodaTime;
using ReactiveUI;
using Prism.Navigation;
using Sentry;
using Xamarin.Forms;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Prescription;
using CustomerApi.Shared.DTO.Prescriptions;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.TokenLookup;
using CustomerApi.Shared.DTO;

namespace BraraRen.Mobile.Core.Screens.Scripts
{
    public class ScriptListViewModel : ViewModelBase, IRefreshOnRedemptionOfCGoCode
    {
        private bool _showAsl;
        /// <summary>
        /// Services and factories are wrapped in Lazy and resolved through the properties below on
        /// first use, not at construction.
        /// </summary>
        private readonly Lazy<IScriptListService> _scriptServiceFactory;
        private readonly Lazy<IOrderService> _orderService;
        public IMobileDialogService MobileDialogService;
        private readonly Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> _scriptGroupViewModelFactory;
        private readonly Lazy<Func<CustomerProductDTO, CustomerStubDTO, NdssProductViewModel>> _ndssProductViewModelFactory;
        private readonly Lazy<Func<CustomerStubDTO, NullNdssProductViewModel>> _nullNdssProductViewModelFactory;
        private readonly Lazy<ITokenLookupService> _tokenLookupServiceFactory;
        /// <summary>
        /// This is static, so the once-a-day throttle in UpdateTokens is shared by every instance
        /// of this view model in the process, not tracked per screen.
        /// </summary>
        private static DateTimeOffset? _lastTokenRefreshTimeStamp;
        /// <summary>
        /// Holds the latest response, from cache or network. The ListMode subscription re-reads its
        /// Patients when the mode changes.
        /// </summary>
        private GetCustomerPrescriptionsResponseDTO _scripts;
        private ScriptListMode _listMode;
        private bool _needsGrouping;
        private bool _showNdssTab;
        /// <summary>
        /// Any value that doesn't match one of the three named labels in the sort switch, including
        /// this one and the empty string ChangeSort sets briefly, sorts by lower-cased display
        /// name.
        /// </summary>
        private string _sortBy = "Alphabetical (A to Z)";
        /// <summary>
        /// Each change assigns a new immutable list, so RaiseAndSetIfChanged sees a new reference
        /// and the filter built from WhenAnyValue re-evaluates.
        /// </summary>
        private ImmutableList<PrescriptionSubject> _collapsedCustomerIds = ImmutableList<PrescriptionSubject>.Empty;
        /// <summary>
        /// Dependants who have no prescriptions to show; computed by SetEmptyDependants.
        /// </summary>
        private ImmutableList<PrescriptionSubject> _emptyDependants = ImmutableList<PrescriptionSubject>.Empty;

        public IScriptListService ScriptService => _scriptServiceFactory.Value;

        public IOrderService OrderService => _orderService.Value;

        protected Func<AppPrescriptionGroupDTO, ScriptGroupViewModel> ScriptGroupViewModelFactory =>
            _scriptGroupViewModelFactory.Value;

        protected Func<CustomerProductDTO, CustomerStubDTO, NdssProductViewModel> NdssProductViewModelFactory =>
            _ndssProductViewModelFactory.Value;

        protected Func<CustomerStubDTO, NullNdssProductViewModel> NullNdssProductViewModelFactory =>
            _nullNdssProductViewModelFactory.Value;

        protected ITokenLookupService TokenLookupService => _tokenLookupServiceFactory.Value;

        public ScriptListViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IScriptListService> scriptServiceFactory,
            Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> scriptGroupViewModelFactory,
            Lazy<IOrderService> orderService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<ITokenLookupService> tokenLookupServiceFactory,
            Lazy<Func<CustomerProductDTO, CustomerStubDTO, NdssProductViewModel>> ndssProductViewModelFactory,
            Lazy<Func<CustomerStubDTO, NullNdssProductViewModel>> nullNdssProductViewModelFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _scriptServiceFactory = scriptServiceFactory;
            _scriptGroupViewModelFactory = scriptGroupViewModelFactory;
            _orderService = orderService;
            _tokenLookupServiceFactory = tokenLookupServiceFactory;
            _ndssProductViewModelFactory = ndssProductViewModelFactory;
            _nullNdssProductViewModelFactory = nullNdssProductViewModelFactory;

            // Unlike the other dependencies, the dialog service is resolved right away rather than
            // on first use.
            MobileDialogService = mobileDialogService.Value;

            ShowScriptGroupDetailsCommand = this.CreateCommand<ScriptGroupViewModel>(ShowScriptGroupDetails);
            ShoNdssProductDetailsCommand = this.CreateCommand<NdssProductViewModel>(ShowNdssProductDetails);
            ScriptGroupAddButtonTappedCommand = this.CreateCommand<ScriptGroupViewModel>(ScriptAddButtonTapped);
            NdssProductAddButtonTappedCommand = this.CreateCommand<NdssProductViewModel>(NdssAddButtonTapped);
            WantToCommand = CreateCommand(QuickActions);
            GetFromCacheCommand = CreateCommand(DoGetFromCache);
            FetchCommand = CreateCommand(DoFetch);
            RefreshIfNotAlreadyRefreshingCommand = CreateCommand(RefreshIfNotAlreadyRefreshing);
            AddNdssProductCommand = this.CreateCommand<CustomerStubDTO>(AddNdssProduct);
            ChangeSortCommand = CreateCommand(ChangeSort);
            ShowHelpCommand = CreateCommand(ShowHelp);

            // Switches to the order tab instead of pushing a page.
            ShowCartCommand = CreateCommand(_ =>
                NavigationService.SelectSelrefenTabAsync("MyOrderPage", null));

            ShowMessagesCommand = CreateCommand(_ =>
                NavigationService.NavigateAsync("MyMessagesPage", useModalNavigation: true));

            // Toggles a subject: a collapsed header expands and an expanded one collapses. Because
            // the list is replaced rather than mutated, statusFilter re-emits and that subject's
            // rows hide or reappear.
            SectionHeaderTappedCommand = this.CreateCommand<PrescriptionSubject>((x, y) =>
            {
                CollapsedCustomerIds = CollapsedCustomerIds.Contains(x) ? CollapsedCustomerIds.Remove(x) : CollapsedCustomerIds.Add(x);

                return Task.CompletedTask;
            });

            HeaderAslIndicatorTappedCommand = this.CreateCommand<PrescriptionSubject>(async (_, _1) =>
            {
                await NavigationService.NavigateAsync("ActiveScriptListHomePage");
            });

            // WhenAnyValue emits the current value on subscribe and on every later change, so
            // collapse state is cleared at start-up and on each switch between list modes.
            this.WhenAnyValue(x => x.ListMode)
                .Subscribe(_ =>
                {
                    CollapsedCustomerIds = ImmutableList<PrescriptionSubject>.Empty;
                });

            // Emits a new row predicate whenever ListMode or CollapsedCustomerIds changes. Archive
            // groups pass only in Archived mode and other groups only in Active mode. Either kind
            // is hidden when its subject is collapsed. The subject key is Patient.Id, falling back
            // to Subject, the same key the grouping below uses, so collapsing a header hides
            // exactly that header's rows. A null view model matches the last case and is excluded.
            IObservable<Func<ScriptGroupViewModel, bool>> statusFilter =
                this.WhenAnyValue(x => x.ListMode, x => x.CollapsedCustomerIds)
                    .Select(tuple =>
                    {
                        var (mode, collapsed) = tuple;

                        return (Func<ScriptGroupViewModel, bool>)(sgvm => sgvm switch
                        {
                            { IsArchiveGroup: true } => mode == ScriptListMode.Archived &&
                                                        !collapsed.Contains(sgvm.ScriptGroup.Patient?.Id ?? sgvm.Subject),
                            { } => mode == ScriptListMode.Active &&
                                   !collapsed.Contains(sgvm.ScriptGroup.Patient?.Id ?? sgvm.Subject),
                            _ => false
                        });
                    });

            // Groups script view models by subject and wraps each group with the shared filter and
            // a comparer stream that follows SortBy. The groups themselves are ordered so that
            // true sorts before false in the descending boolean key: groups with no visible rows,
            // or whose first visible row belongs to the app user, come first, then the rest by
            // subject name. The || short-circuit keeps ExposedItems[0] from being read on an empty
            // group. DisposeMany disposes group wrappers as they leave, and the subscription ends
            // with Disposables.
            _sourceCache
                .Connect()
                .Group(x => x.ScriptGroup.Patient?.Id ?? x.Subject)
                .Transform(g =>
                    new ObservableGroupedCollection<PrescriptionSubject, ScriptGroupViewModel, string>(g, statusFilter,
                        this
                            .WhenAnyValue(x => x.SortBy)
                            .Select(_ => SortBy switch
                            {
                                "Repeats available (low to high)" => SortExpressionComparer<ScriptGroupViewModel>.Ascending(
                                        x => x.ScriptGroup.TotalSuppliesRemaining)
                                    .ThenByAscending(x => x.DisplayName.ToLowerInvariant()),
                                "Days supply (low to high)" => SortExpressionComparer<ScriptGroupViewModel>.Ascending(x =>
                                        x.IsTrackingSupply
                                            ? x.SupplyTrackingInfo.QuantityRemainingNow()
                                            : int.MaxValue)
                                    .ThenByAscending(x => x.DisplayName.ToLowerInvariant()),
                                "Days since last dispense (high to low)" => SortExpressionComparer<ScriptGroupViewModel>
                                    .Ascending(x =>
                                        x.ScriptGroup.Chains
                                            .SelectMany(c => c.Prescriptions)
                                            .Select(p => p.ProvidedOn ?? LocalDate.MinIsoValue)
                                            .OrderByDescending(b => b)
                                            .FirstOrDefault())
                                    .ThenByAscending(x => x.DisplayName.ToLowerInvariant()),
                                _ => SortExpressionComparer<ScriptGroupViewModel>.Ascending(x =>
                                    x.DisplayName.ToLowerInvariant())
                            })))
                .Sort(SortExpressionComparer<ObservableGroupedCollection<PrescriptionSubject, ScriptGroupViewModel, string
                        >>.Descending(
                            x => x.ExposedItems.Count == 0 || x.ExposedItems[0].ScriptGroup.IsAppUser)
                        .ThenByAscending(x => x.Key.Name))
                .Bind(out _groupedMeds)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // NDSS products are grouped by the customer object itself, so grouping relies on
            // CustomerStubDTO equality. The customer whose relationship is Self comes first, then
            // the others by given name. These groups get no filter or comparer.
            _ndssProductSourceCache
                .Connect()
                .Group(x => x.Customer)
                .Transform(g => new ObservableGroupedCollection<CustomerStubDTO, NdssProductViewModel, string>(g))
                .Sort(SortExpressionComparer<ObservableGroupedCollection<CustomerStubDTO, NdssProductViewModel, string
                        >>.Descending(
                            a => a.Key.RelationshipKind == CustomerRelationshipKind.Self)
                        .ThenByAscending(a => a.Key.GivenName))
                .Bind(out _groupedNdssProducts)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // Rebuilds the script cache when the user switches between Active and Archived.
            // Skip(1) drops the first value that passes the mode check. The Scripts check avoids
            // merging before any data has loaded, and DistinctUntilChanged stops a repeat of the
            // same mode from merging again.
            this.WhenAnyValue(x => x.ListMode)
                .Where(x => x == ScriptListMode.Active || x == ScriptListMode.Archived)
                .Skip(1)
                .Where(_ => Scripts != null)
                .DistinctUntilChanged()
                .Subscribe(_ => MergeScripts(Scripts.Patients));
        }

        private Task ShowHelp(CancellationToken arg)
        {
            return MobileDialogService.DisplayCustom<QuickFactsSheetDialogView>(new HowMyMedsWorksDialogViewModel());
        }

        /// <summary>
        /// Opens product search as a modal, locked to this customer and the NDSS category at the
        /// current store.
        /// </summary>
        private async Task AddNdssProduct(CustomerStubDTO customer, CancellationToken ct)
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/ProductSearchPage",
                new NavigationParameters
                {
                    { "FixedCustomer", customer },
                    { "FixedCategoryIdentifier", NdssConstants.NdssCategoryIdentifier },
                    { "StoreId", OrderService.CurrentStore.StoreId }
                }, useModalNavigation: true);
        }

        /// <summary>
        /// InvokeCommand only runs FetchCommand when its CanExecute is true, and a ReactiveCommand
        /// reports false while it is already executing. So a refresh requested during a fetch does
        /// nothing. AsTask completes once the single value has been pushed.
        /// </summary>
        private Task RefreshIfNotAlreadyRefreshing(CancellationToken arg)
        {
            return Observable.Return(Unit.Default).InvokeCommand(FetchCommand).AsTask();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Restores the user's last sort choice. A null or empty cached value falls back to the
            // alphabetical default.
            var cachedSort = await ScriptService.GetCachedScriptListSort();
            SortBy = cachedSort.IsNullOrEmpty()
                ? "Alphabetical (A to Z)"
                : cachedSort;

            // Only on iOS: tokens are refreshed, then cached data is shown before the network
            // fetch. The fetch result overwrites the cached one because it runs second.
            if (Device.RuntimePlatform == "iOS")
            {
                UpdateTokens();
                await DoGetFromCache();
                await DoFetch();
            }
        }

        /// <summary>
        /// This is async void, so exceptions from the awaited fetch cannot be caught by the caller.
        /// DoFetch swallows its own errors.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("refresh") && Device.RuntimePlatform == "iOS")
            {
                UpdateTokens();
                await DoFetch();
            }

            if (parameters?.ContainsKey("Store") == true)
            {
                // The store change runs without being awaited, so navigation isn't held up by the
                // warning dialog.
                SetStoreTo(parameters.GetValue<StoreStubDTO>("Store")).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Refreshes tokens at most once per 24 hours. The timestamp is set before the request is
        /// sent, so a failed refresh also waits a day, and the request runs fire-and-forget so this
        /// returns at once.
        /// </summary>
        public void UpdateTokens(CancellationToken canceller = default)
        {
            if (_lastTokenRefreshTimeStamp is null ||  _lastTokenRefreshTimeStamp < DateTimeOffset.Now - TimeSpan.FromDays(1))
            {
                _lastTokenRefreshTimeStamp = DateTimeOffset.Now;

                TokenLookupService
                    .RefreshTokens(new RefreshTokensRequestDTO(), canceller)
                    .FireAndForgetSafeAsync();
            }
        }

        private async Task SetStoreTo(IStoreStub store)
        {
            // Asks the order service whether moving the current order to the new store needs a
            // warning.
            var warning = await OrderService.GetWarningForChangeStore(store, OrderService.CurrentOrder);

            // answer is true when no alert is needed; otherwise it takes the alert's result.
            var answer = !warning.ShowAlert || await MobileDialogService
                      .DisplayNativeAlertAsync(warning.Title, warning.Message, "Change", "Cancel");

            if (answer)
            {
                try
                {
                    await OrderService.ChangeStore(store);
                }
                catch (Exception)
                {
                    // The failure alert is discarded rather than awaited, so the method finishes
                    // without waiting for it.
                    _ = MobileDialogService
                        .DisplayNativeAlertAsync("Unable to change store", "Please try again later", "OK");
                }
            }
        }

        /// <summary>
        /// If the fetch throws, Scripts keeps its previous value and nothing is reprocessed. All
        /// errors are logged and swallowed, so the command never faults.
        /// </summary>
        public async Task DoFetch(CancellationToken canceller = default)
        {
            try
            {
                Scripts = await ScriptService.FetchCustomerPrescriptions(
                    new GetCustomerPrescriptionsRequestDTO(),
                    canceller);

                await Task.Delay(TimeSpan.FromSeconds(0.5));
                await ProcessScriptsResponse();
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when retrieving medications");
            }
        }

        /// <summary>
        /// A null cache result means nothing has been stored yet. The existing lists are then left
        /// unchanged.
        /// </summary>
        public async Task DoGetFromCache(CancellationToken canceller = default)
        {
            try
            {
                Scripts = await ScriptService.GetCachedCustomerPrescriptions();

                if (Scripts != null)
                {
                    await ProcessScriptsResponse();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when fetching medications from cache");
            }
        }

        private async Task ProcessScriptsResponse()
        {

            // Runs on the UI thread because it edits source caches that are bound to on-screen
            // collections and raises property changes.
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {

                try
                {

                    // Distinct removes only customers that compare equal. Two entries with the
                    // same CustomerId but other differences make ToDictionary throw, which the
                    // catch below reports and shows as an alert. The dictionary must exist before
                    // MergeNdssProducts, which looks up each product's customer in it.
                    var customers = Scripts.Customers.Distinct().ToDictionary(x => x.CustomerId, x => x);
                    NeedsGrouping = true;

                    SetEmptyDependants(Scripts.Customers, Scripts.Patients);
                    MergeScripts(Scripts.Patients);
                    MergeNdssProducts(Scripts.NdssProducts, customers);
                    // The tab shows when at least one customer has an NDSS number that isn't
                    // blank.
                    ShowNdssTab = customers.Values.Any(x => !string.IsNullOrWhiteSpace(x.NdssNumber));
                }
                catch (Exception e)
                {
                    Logger.Error(e, nameof(ProcessScriptsResponse));
                    SentrySdk.CaptureEvent(new SentryEvent(e){Level = SentryLevel.Warning});
                    await MobileDialogService.DisplayNativeAlertAsync("Error",
                        "Something went wrong with displaying your medication data.\r\nIf the issue persists, please contact Customer Service on 1800 000 000 (Monday - Friday, 8:30am - 5pm AEST)",
                        "Ok");
                }
            });
        }

        /// <summary>
        /// Lists dependants that either have no patient entry or have one with zero active
        /// prescriptions. Archived prescriptions are not counted. Example: dependant A with no
        /// entry, B with an empty list and C with two prescriptions gives A and B.
        /// PrescriptionSubject.Id is compared with Patient.Id.Id, so both must hold the same
        /// customer id.
        /// </summary>
        private void SetEmptyDependants(List<CustomerStubDTO> scriptsCustomers, List<PatientScriptsDTO> patients)
        {
            var patientIds = patients.Select(p => p.Patient.Id.Id).ToHashSet();

            var emptyPatientIds = patients.Where(p => p.Prescriptions.Count == 0)
                .Select(p => p.Patient.Id.Id).ToHashSet();


            EmptyDependants =
                scriptsCustomers.Where(c => c.RelationshipKind == CustomerRelationshipKind.Dependant)
                    .Select(c => new PrescriptionSubject(c.CustomerId, GetCustomerPatientDisplayName(c)))
                    .Where(d => !patientIds.Contains(d.Id) || emptyPatientIds.Contains(d.Id))
                    .ToImmutableList();
        }

        /// <summary>
        /// Formats the name as "Surname, GivenName".
        /// </summary>
        private string GetCustomerPatientDisplayName(CustomerStubDTO customer)
        {
            return customer.Surname + ", " + customer.GivenName;
        }

        public ReactiveCommand<ScriptGroupViewModel, Unit> ShowScriptGroupDetailsCommand { get; set; }

        private Task ShowScriptGroupDetails(ScriptGroupViewModel medication, CancellationToken arg)
        {
            return NavigationService.NavigateAsync("ScriptGroupDetailPage", ("Script", medication));
        }

        public ReactiveCommand<NdssProductViewModel, Unit> ShoNdssProductDetailsCommand { get; set; }

        private Task ShowNdssProductDetails(NdssProductViewModel product, CancellationToken arg)
        {
            return NavigationService.NavigateAsync("ProductDetailPage",
                ("StoreId", OrderService.CurrentStore.StoreId),
                ("ProductSku", product.Product.Identifier),
                ("FixedCustomer", product.Customer));
        }


        public ReactiveCommand<ScriptGroupViewModel, Unit> ScriptGroupAddButtonTappedCommand { get; set; }

        /// <summary>
        /// Packed medications can't be ordered on their own. Without a current store the user is
        /// sent to pick one, and the medication is not added, so they must tap again. With a store,
        /// the latest script is toggled, which adds it to or removes it from the order.
        /// </summary>
        private async Task ScriptAddButtonTapped(ScriptGroupViewModel scriptGroup, CancellationToken arg)
        {
            try
            {
                if (scriptGroup.IsPacked)
                {
                    await MobileDialogService.DisplayNativeAlertAsync("Not Orderable",
                        "This medication is included in your pill organiser and can't be ordered separately.", "OK");
                    return;
                }

                if (OrderService.CurrentStore == null)
                {
                    await ForceSelectStore(arg);
                }
                else
                {
                    await OrderService.ToggleMedicationInOrder(scriptGroup.LatestScript.ToProcurableStub());
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Adding medication to order");
                SentrySdk.CaptureEvent(new SentryEvent(e){Level = SentryLevel.Warning});
                await MobileDialogService.DisplayNativeAlertAsync("Error",
                    "Something went wrong with adding this medication to the order.", "Ok");
            }
        }

        public ReactiveCommand<NdssProductViewModel, Unit> NdssProductAddButtonTappedCommand { get; set; }

        /// <summary>
        /// Same store check as for scripts, but there is no packing check, and the product view
        /// model itself is toggled.
        /// </summary>
        private async Task NdssAddButtonTapped(NdssProductViewModel medication, CancellationToken ct)
        {
            try
            {
                if (OrderService.CurrentStore == null)
                {
                    await ForceSelectStore(ct);
                }
                else
                {
                    await OrderService.ToggleMedicationInOrder(medication);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Adding ndss product to order");
                SentrySdk.CaptureEvent(new SentryEvent(e){Level = SentryLevel.Warning});
                await MobileDialogService.DisplayNativeAlertAsync("Error",
                    "Something went wrong with adding this product to the order.", "Ok");
            }
        }

        public ReactiveCommand<Unit, Unit> WantToCommand { get; set; }

        /// <summary>
        /// Shows an explanatory alert first, then opens the store picker as a modal.
        /// </summary>
        private async Task ForceSelectStore(CancellationToken arg)
        {
            await MobileDialogService.DisplayNativeAlertAsync("Select Store",
                "Our pharmacies are independently owned businesses. Please select your local store to start shopping.",
                "Ok");
            await ChangeStore(arg);
        }

        private async Task ChangeStore(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/SelectStorePage", useModalNavigation: true);
        }

        public ReactiveCommand<Unit, Unit> GetFromCacheCommand { get; set; }
        public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }

        public ReactiveCommand<Unit, Unit> RefreshIfNotAlreadyRefreshingCommand { get; set; }

        public ReactiveCommand<CustomerStubDTO, Unit> AddNdssProductCommand { get; set; }

        /// <summary>
        /// Both the quick-actions command and ShowAddAllDueOptions lead to the same options sheet.
        /// </summary>
        private Task QuickActions(CancellationToken canceller = default)
        {
            return ShowAddAllDueOptions( canceller );
        }

        public ReactiveCommand<Unit, Unit> ChangeSortCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowHelpCommand { get; set; }

        private async Task ChangeSort(CancellationToken canceller)
        {
            // A null result means the user dismissed the chooser, and nothing changes.
            var sortBy = await MobileDialogService.Choose("Sort my Medications", KnownScriptListSort.All, x => x);

            if (sortBy is not null)
            {
                // Choosing the current sort again would not raise a change. Clearing it first
                // forces the comparer streams to re-emit, so the list is re-sorted. The choice is
                // saved only after SortBy is set.
                if (SortBy == sortBy)
                {
                    SortBy = ""; // Need to fire the update for the reactive command.
                }

                SortBy = sortBy;
                await ScriptService.SetCachedScriptListSort(SortBy);
            }
        }

        public ReactiveCommand<Unit, Unit> ShowCartCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowMessagesCommand { get; set; }
        public ReactiveCommand<PrescriptionSubject, Unit> SectionHeaderTappedCommand { get; set; }
        public ReactiveCommand<PrescriptionSubject, Unit> HeaderAslIndicatorTappedCommand { get; set; }

        public GetCustomerPrescriptionsResponseDTO Scripts
        {
            get => _scripts;
            set => this.RaiseAndSetIfChanged(ref _scripts, value);
        }

        public ScriptListMode ListMode
        {
            get => _listMode;
            set => this.RaiseAndSetIfChanged(ref _listMode, value);
        }

        public bool NeedsGrouping
        {
            get => _needsGrouping;
            set => this.RaiseAndSetIfChanged(ref _needsGrouping, value);
        }
        public bool ShowNdssTab
        {
            get => _showNdssTab;
            set => this.RaiseAndSetIfChanged(ref _showNdssTab, value);
        }

        /// <summary>
        /// Private, but still observed through WhenAnyValue to drive the per-group comparer.
        /// </summary>
        private string SortBy
        {
            get => _sortBy;
            set => this.RaiseAndSetIfChanged(ref _sortBy, value);
        }

        public ImmutableList<PrescriptionSubject> CollapsedCustomerIds
        {
            get => _collapsedCustomerIds;
            set => this.RaiseAndSetIfChanged(ref _collapsedCustomerIds, value);
        }

        /// <summary>
        /// Keyed by ScriptGroupId. MergeScripts matches incoming DTOs by PrescriptionGroupId, so
        /// the two must hold the same value for updates to find existing rows.
        /// </summary>
        private readonly SourceCache<ScriptGroupViewModel, string> _sourceCache =
            new (x => x.ScriptGroupId);

        /// <summary>
        /// Assigned by Bind in the constructor. It stays null until the script pipeline is built.
        /// </summary>
        private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<PrescriptionSubject, ScriptGroupViewModel, string
            >> _groupedMeds;

        public ReadOnlyObservableCollection<ObservableGroupedCollection<PrescriptionSubject, ScriptGroupViewModel, string
            >> GroupedMeds => _groupedMeds;

        public ImmutableList<PrescriptionSubject> EmptyDependants
        {
            get => _emptyDependants;
            set => this.RaiseAndSetIfChanged(ref _emptyDependants, value);
        }

        /// <summary>
        /// Holds both real products and the null placeholders added in MergeNdssProducts. Incoming
        /// products are matched to Id by StableIdentifier.
        /// </summary>
        private readonly SourceCache<NdssProductViewModel, string> _ndssProductSourceCache =
            new (x => x.Id);

        private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<CustomerStubDTO, NdssProductViewModel, string
            >> _groupedNdssProducts;

        public ReadOnlyObservableCollection<ObservableGroupedCollection<CustomerStubDTO, NdssProductViewModel, string
            >> GroupedNdssProducts => _groupedNdssProducts;

        private async Task ShowAddPaperScript()
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/AddPhotoScriptPage", useModalNavigation: true);
        }

        private async Task ShowAddEScript()
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/ManualTokenLookupPage", useModalNavigation: true);
        }

        public bool HasAslFeature()
        {
            return _showAsl;
        }

        /// <summary>
        /// Returns false when nothing is loaded or no patient matches the subject. Otherwise it
        /// uses the first patient whose Id equals the subject.
        /// </summary>
        public bool SubjectHasAsl(PrescriptionSubject s)
        {
            return Scripts?.Patients?.FirstOrDefault(x => x.Patient.Id == s) is { } p
                   && p.Patient.HasAsl;
        }

        private void MergeScripts(List<PatientScriptsDTO> patients)
        {
            // Flattens either active or archived prescriptions across all patients, depending on
            // the current ListMode.
            var scripts = patients.SelectMany(x => ListMode == ScriptListMode.Active ? x.Prescriptions : x.ArchivedPrescriptions).ToList();

            var diff = _sourceCache.Items.Diff(scripts, x => x.ScriptGroupId, m => m.PrescriptionGroupId);

            // Applies the diff inside one Edit so the bound list gets a single change set. The
            // three callbacks handle added, removed and matched groups. New view models are
            // created by the factory and tied to Disposables. Removed ones are disposed before
            // removal. Matched ones keep the same view model and only have their ScriptGroup
            // replaced.
            _sourceCache.Edit(c => diff.Apply(c.Items, (ms, m) =>
                {
                    var x = ScriptGroupViewModelFactory(m)
                        .DisposeWith(Disposables);

                    c.AddOrUpdate(x);
                },
                (ms, m) =>
                {
                    ((IDisposable)m)?.Dispose();
                    c.Remove(m);
                },
                (ms, old, nu) =>
                {
                    old.ScriptGroup = nu;
                }));
        }

        private void MergeNdssProducts(List<CustomerProductDTO> products, Dictionary<string, CustomerStubDTO> customers)
        {
            // Keeps the first product for each StableIdentifier, so duplicates in the response
            // don't clash on the cache key.
            products = products
                .GroupBy(x => x.StableIdentifier())
                .Select(x => x.First())
                .ToList();

            // Products whose customer is missing from the response's customer list are dropped,
            // because building their view model needs that customer. Any dropped ids are reported
            // to Sentry.
            var applicableProducts = products.Where(x => customers.ContainsKey(x.CustomerId))
                .ToList();

            if (applicableProducts.Count != products.Count)
            {
                var knownIds = customers.Keys.ToList();
                
                var unknownIds = products.Where(x => !customers.ContainsKey(x.CustomerId))
                    .Select(x => x.CustomerId)
                    .Distinct()
                    .ToList();

                LogUnrecognisedCustomerIds(knownIds, unknownIds);
            }

            var diff = _ndssProductSourceCache.Items.Diff(applicableProducts,
                vm => vm.Id, m => m.StableIdentifier());

            _ndssProductSourceCache.Edit(ps =>
            {
                // Unlike MergeScripts, a matched product is replaced with a new view model built
                // from the new DTO rather than updated in place.
                diff.Apply(ps.Items, (ms, m) =>
                    {
                        ps.AddOrUpdate(NdssProductViewModelFactory(m, customers[m.CustomerId])
                            .DisposeWith(Disposables));
                    },
                    (ms, m) => ps.Remove(m),
                    (ms, old, nu) =>
                    {
                        ps.AddOrUpdate(NdssProductViewModelFactory(nu, customers[nu.CustomerId]));
                    });

                // Now for each customer, add a null-placeholder product if they have ndss, and remove
                // it if they no longer do.
                foreach (var (customerId, customer) in customers)
                {
                    // Any non-null number counts here. ShowNdssTab, by contrast, ignores blank
                    // numbers.
                    var hasNdssNumber = customer.NdssNumber is not null;

                    var existingNdssProductsForCustomer = ps.Items
                        .Where(p => p.CustomerId == customerId &&
                                    p is not NullNdssProductViewModel)
                        .ToList();

                    var nullProduct = ps.Items.FirstOrDefault(p => p.CustomerId == customerId &&
                                                                   p is NullNdssProductViewModel);

                    var anyExistingProducts = existingNdssProductsForCustomer.Any();

                    var hasInjectedNullPlaceholder = nullProduct is not null;

                    var shouldInjectNullPlaceholder = hasNdssNumber && !anyExistingProducts;

                    var shouldRemoveNullPlaceholder = hasNdssNumber && anyExistingProducts &&
                                                      hasInjectedNullPlaceholder;

                    // Remove existing NDSS products if the customer now doesn't have an NDSS number
                    if (!hasNdssNumber)
                    {
                        ps.Remove(existingNdssProductsForCustomer);

                        if (nullProduct is not null)
                        {
                            ps.Remove(nullProduct);
                        }
                    }
                    else if (shouldInjectNullPlaceholder)
                    {
                        ps.AddOrUpdate(NullNdssProductViewModelFactory(customer));
                    }
                    else if (shouldRemoveNullPlaceholder && nullProduct is not null)
                    {
                        ps.Remove(nullProduct);
                    }
                }
            });
        }

        /// <summary>
        /// Called through IRefreshOnRedemptionOfCGoCode. Subscribing is what starts the fetch, and
        /// its result is ignored.
        /// </summary>
        public void OnGoCodeRedeemed()
        {
            FetchCommand.Execute().Subscribe();
        }
        /// <summary>
        /// Sends one Sentry warning event whose parameters are the known and unknown customer ids,
        /// each joined with commas.
        /// </summary>
        private static void LogUnrecognisedCustomerIds(List<string> knownIds, List<string> unknownIds)
        {
            SentrySdk.CaptureEvent(new SentryEvent
            {
                Level = SentryLevel.Warning,
                Message = new SentryMessage
                {
                    Message =
                        "Medication/NDSS list contained {UnknownIdsCount} customer ids that were not in the customers list. Known ids: {KnownIds} unknown ids: {UnknownIds}",
                    Params = new object[] { string.Join(",", knownIds), string.Join(",", unknownIds) }
                }
            });
        }

        public async Task ShowAddAllDueOptions(CancellationToken canceller = default)
        {
            // Each option pairs a label with the navigation it runs.
            var options = new List<(string label, Func<Task> method)>()
            {
                ("Add paper script (image)", ShowAddPaperScript),
                ("Add eScript", ShowAddEScript)
            };

            var chosenOption = await MobileDialogService.Choose("What do you want to do?", options, x => x.label);

            // A blank or missing label means nothing was chosen, so no navigation runs.
            if (!string.IsNullOrWhiteSpace(chosenOption.label))
            {
                await chosenOption.method();
            }
        }
    }
}
