/*
 * Lists the medications a customer and their dependants can add to an order, grouped by customer
 * and due status, and lets the user pick which ones to add. InitializeAsync reads the store from
 * the navigation parameters and starts FetchDueMeds without waiting for it. FetchDueMeds filters
 * the medication list, fills the source cache that feeds GroupedMeds through a DynamicData
 * pipeline, and preselects due medications and those already in the current order. The selection
 * lives only in _selectedItems. Each toggle publishes an OrderItemState that refreshes
 * SelectedItemsCount, and Continue switches store if needed and then hands the whole selection to
 * the order service.
 */
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Medication;
using BraraRen.DTO.Medication;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Services.Order;
using System.Reactive;
using System.Reactive.Linq;
using Prism.Services.Dialogs;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using BraraRen.DTO.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;

namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    /// <summary>
    /// Acts as the state provider for its medication rows. GetStateOfProcurable answers from the
    /// local selection set, not from the order held by the order service.
    /// </summary>
    public class AddMedsToMyOrderViewModel : ViewModelBase, IOrderProcurableStateProvider
    {
        public IMedicationService MedicationService => _medicationService.Value;

        public IOrderService OrderService => _orderService.Value;

        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        public IDialogService DialogService => _dialogService.Value;
        protected Func<AddMedsToMyOrderViewModel, MedicationDTO, CustomerStubDTO, AddMedsToMyOrderMedicationViewModel> MedicationViewModelFactory => _medicationViewModelFactory.Value;
        public MedicationListMode ListMode
        {
            get { return _listMode; }
            set { this.RaiseAndSetIfChanged(ref _listMode, value); }
        }

        public int SelectedItemsCount
        {
            get
            {
                return _selectedItemsCount;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedItemsCount, value);
            }
        }

        public StoreDTO Store
        {
            get
            {
                return _store;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _store, value);
            }
        }

        /// <summary>
        /// Emits one state after every toggle, as a read-only view of the private subject, so
        /// subscribers cannot push values into it.
        /// </summary>
        public IObservable<OrderItemState> OrderItemStateUpdates { get; }
        /// <summary>
        /// Filled by the pipeline built in the constructor. Each entry is one customer-and-status
        /// group, filtered by ListMode and sorted by brand name.
        /// </summary>
        public ReadOnlyObservableCollection<ObservableGroupedCollection<AddMedicationsGroup, AddMedsToMyOrderMedicationViewModel, string>> GroupedMeds
        {
            get => _groupedMeds;
        }             
        /// <summary>
        /// Keyed by CustomerId and set in FetchDueMeds. ToDictionary throws if the response repeats
        /// a customer id.
        /// </summary>
        public Dictionary<string, CustomerStubDTO> Customers { get; set; }

        public List<MedicationDTO> Medications { 
            get => _medications; 
            set => this.RaiseAndSetIfChanged(ref _medications, value); 
        }

        public ReactiveCommand<AddMedsToMyOrderMedicationViewModel, Unit> ToggleMedicationInOrderCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowInfoCommand { get; set; }
        /// <summary>
        /// True when the medication response holds more than one customer.
        /// </summary>
        public bool AnyDependants { get; set; }
        public Dictionary<string, CustomerHeaderInfo> CustomerMedsStatus { get; set; }
        /// <summary>
        /// Gives each customer one header: above the Due group if they have any due medication,
        /// otherwise above the AvailableToOrder group. For example, a dependant with one due and
        /// two available medications gets a header only above the Due group. customerId must be a
        /// key of CustomerMedsStatus, which holds only customers with at least one listed
        /// medication.
        /// </summary>
        public bool ShowCustomerHeaderForMedicationStatus(string customerId, AddMedsToOrderMedicationStatus status)
        {
            if (!AnyDependants)
            {
                return false;
            }

            return status switch
            {
                AddMedsToOrderMedicationStatus.Due => CustomerMedsStatus[customerId].HasDue,
                AddMedsToOrderMedicationStatus.AvailableToOrder => !CustomerMedsStatus[customerId].HasDue
            };
        }

        private readonly Lazy<IMedicationService> _medicationService;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IDialogService> _dialogService;
        private readonly Lazy<Func<AddMedsToMyOrderViewModel, MedicationDTO, CustomerStubDTO, AddMedsToMyOrderMedicationViewModel>> _medicationViewModelFactory;
        /// <summary>
        /// Comes from the "StoreId" navigation parameter. It filters the medications and is
        /// compared with the current order's store in Continue.
        /// </summary>
        private string _storeId;
        /// <summary>
        /// InitializeAsync sets this to false, so FetchDueMeds always asks the service for a fresh
        /// list.
        /// </summary>
        private bool _useCachedMedicationsList;

        private MedicationListMode _listMode;

        private int _selectedItemsCount;

        private StoreDTO _store;

        private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<AddMedicationsGroup, AddMedsToMyOrderMedicationViewModel, string>> _groupedMeds;
        private List<MedicationDTO> _medications;

        /// <summary>
        /// Holds the selection for this screen. Because it is a set, adding the same procurable
        /// twice keeps a single entry, judged by IProcurable's equality.
        /// </summary>
        public HashSet<IProcurable> _selectedItems = new HashSet<IProcurable>();
        private readonly Subject<OrderItemState> _orderItemStateUpdates = new Subject<OrderItemState>();
        /// <summary>
        /// Keyed by CustomerMedicationId, so AddOrUpdate with an existing id replaces the earlier
        /// row view model.
        /// </summary>
        private readonly SourceCache<AddMedsToMyOrderMedicationViewModel, string> _sourceCache = new SourceCache<AddMedsToMyOrderMedicationViewModel, string>(x => x.Medication.CustomerMedicationId);
        public AddMedsToMyOrderViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IMedicationService> medicationService, 
            Lazy<IMobileDialogService> mobileDialogService, Lazy<Func<AddMedsToMyOrderViewModel, MedicationDTO, CustomerStubDTO, AddMedsToMyOrderMedicationViewModel>> medicationViewModelFactory,
            Lazy<IOrderService> orderService, Lazy<IDialogService> dialogService)
            : base(loggerFactory, navigationServiceFactory)
        {
            _mobileDialogService = mobileDialogService;
            _medicationService    = medicationService;
            _medicationViewModelFactory = medicationViewModelFactory;
            _orderService = orderService;
            _dialogService = dialogService;

            OrderItemStateUpdates = _orderItemStateUpdates.AsObservable();

            ToggleMedicationInOrderCommand = ReactiveCommand.CreateFromTask<AddMedsToMyOrderMedicationViewModel>(ToggleMedicationInOrder);

            ContinueCommand = CreateCommand(Continue);

            ShowInfoCommand = CreateCommand(ShowInfo);
            
            // Active mode shows only enabled medications and History mode only disabled ones. The
            // filter is rebuilt whenever ListMode changes.
            bool StatusFilter(MedicationViewModel medication, MedicationListMode mode) => (!medication.Disabled && mode == MedicationListMode.Active) || (medication.Disabled && mode == MedicationListMode.History);            

            // WhenAnyValue emits the current ListMode first and then every change. Each emission
            // becomes a new predicate that the groups reapply to their items.
            var statusFilter = this
                .WhenAnyValue(x => x.ListMode)
                .Select(mode => new Func<MedicationViewModel, bool>(medication => StatusFilter(medication, mode)));

            // Groups rows by customer and due status, then wraps each group with the status filter
            // and a brand-name sort. Groups are ordered with the Self customer first, then by
            // given name and customer id, with Due before AvailableToOrder within a customer. For
            // example: Self/Due, Self/Available, then a dependant's Due group. DisposeMany
            // disposes group collections as they are removed.
            _sourceCache
                .Connect()
                .Group(g => new AddMedicationsGroup(g.Customer, g.Medication.DueForOrder ? AddMedsToOrderMedicationStatus.Due : AddMedsToOrderMedicationStatus.AvailableToOrder))
                .Transform(g => new ObservableGroupedCollection<AddMedicationsGroup, AddMedsToMyOrderMedicationViewModel, string>(g, statusFilter, Observable.Return(
                    SortExpressionComparer<AddMedsToMyOrderMedicationViewModel>.Ascending(a => a.Medication.BrandName))))
                .Sort(SortExpressionComparer<ObservableGroupedCollection<AddMedicationsGroup, AddMedsToMyOrderMedicationViewModel, string>>.Descending(x => x.Key.Customer.RelationshipKind == CustomerRelationshipKind.Self).ThenByAscending(x => x.Key.Customer.GivenName).ThenByAscending(x => x.Key.Customer.CustomerId)
                            .ThenByDescending(x => x.Key.Status == AddMedsToOrderMedicationStatus.Due))
                .Bind(out _groupedMeds)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // Reads the set's size when each update arrives, so updates must be published after
            // the set changes. DistinctUntilChanged skips updates that leave the count the same.
            OrderItemStateUpdates
                .Select(x => _selectedItems.Count)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    SelectedItemsCount = x;
                })
                .DisposeWith(Disposables);            
        }

        private async Task ShowInfo(CancellationToken arg)
        {
            await DialogService.ShowDialogAsync("AddMedsToMyOrderDialogView", new DialogParameters { { "closeOnBackgroundTapped", true } });
        }

        private async Task ToggleMedicationInOrder(AddMedsToMyOrderMedicationViewModel med, CancellationToken canceller = default)
        {
            // The command path passes no forced state, so a tap flips the row's selection.
            await ToggleMedicationInOrder(med, forceState: null);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            _storeId = parameters.GetValue<string>("StoreId");
            _useCachedMedicationsList = false;
            Store = parameters.GetValue<StoreDTO>("Store");

            // Not awaited, so navigation finishes before the list loads and GroupedMeds fills in
            // afterwards.
            FetchDueMeds().FireAndForgetSafeAsync();
        }

        private async Task FetchDueMeds()
        {
            GetMedicationListResponseDTO medsResult;

            if (_useCachedMedicationsList)
            {
                medsResult = await MedicationService.GetCachedMedicationList();
            }
            else
            {
                medsResult = await MedicationService.FetchMedicationList(new GetMedicationListRequestDTO());
            }

            Customers = medsResult.Customers.ToDictionary(x => x.CustomerId);

            AnyDependants = Customers.Count > 1;

            // Keeps medications that are not disabled, are in the Available state, and either have
            // an escript or can be ordered at the chosen store. For example, one without an
            // escript that is stocked only at another store is dropped.
            Medications = medsResult.Medications.Where(x => !x.Disabled).Where(x => x.ProcurableState == ProcurableState.Available).Where(m => m.HasEscriptAvailable ||
            m.AvailableToOrderAt.Any(x => x.StoreId == _storeId))
                .ToList();

            // Only customers left with at least one medication after filtering get an entry.
            // HasDue drives the header choice in ShowCustomerHeaderForMedicationStatus.
            CustomerMedsStatus = Medications.GroupBy(x => x.CustomerId)
                .Select(x => new
                {
                    CustomerId = x.Key,
                    HasDue = x.Any(y => y.DueForOrder),
                    HasAvailable = x.Any(y => !y.DueForOrder)
                })
                .ToDictionary(x => x.CustomerId, x => new CustomerHeaderInfo(x.HasDue, x.HasAvailable));

            _sourceCache.Edit(c =>
            {
                // Builds a new row view model for each medication, with this view model as its
                // state provider. GetValueOrDefault yields null for a customer absent from
                // Customers.
                c.AddOrUpdate(Medications.Select(x => new AddMedsToMyOrderMedicationViewModel(new Lazy<ILogger>(() => Logger), new Lazy<INavigationService>(() => NavigationService), x, Customers.GetValueOrDefault(x.CustomerId), this)));
            });            
           
            var order = OrderService.CurrentOrder; 
            // Keyed by each order item's qualified identifier. It is empty when there is no
            // current order or it has no items.
            var currentItems = order?.OrderItems?.ToDictionary(x => x.GetQualifiedIdentifier()) ?? new Dictionary<string, ShoppingApi.Shared.DTO.Order.OrderItem>();
            foreach (var med in _sourceCache.Items)
            {
                // Forcing the state to true means a row that is already selected stays selected
                // instead of being toggled off.
                if (currentItems.ContainsKey(med.QualifiedIdentifier) || med.Medication.DueForOrder == true)
                {
                    await ToggleMedicationInOrder(med, true);
                }
            }
        }
        public async Task<OrderItemState> GetStateOfProcurable(IProcurable procurable)
        {
            // A selected item reports quantity 1 and InOrder, an unselected one quantity 0 and
            // NotInOrder. MaxQuantity is 1 in both cases, so each medication counts at most once.
            var itemState = _selectedItems.Contains(procurable) == false ? new OrderItemState
                {
                    Quantity = 0,
                    Status = ItemInOrderStatus.NotInOrder,
                    MaxQuantity = 1,
                    QualifiedProcurementCode = procurable.QualifiedIdentifier
                } : new OrderItemState
                {
                    Quantity = 1,
                    Status = ItemInOrderStatus.InOrder,
                    MaxQuantity = 1,
                    QualifiedProcurementCode = procurable.QualifiedIdentifier
                };

            return itemState;
        }
        public async Task ToggleMedicationInOrder(IProcurable medication, bool? forceState = null, string customerMedicationId = null)
        {
            var item = await GetStateOfProcurable(medication);
            // With forceState true the item is always added. Otherwise an unselected item is added
            // and a selected one removed, so false behaves like null here.
            if (forceState == true || item?.Status == ItemInOrderStatus.NotInOrder)
            {
                _selectedItems.Add(medication);
            }
            else if (_selectedItems.Contains(medication))
            {
                _selectedItems.Remove(medication);
            }

            var updatedItemState = await GetStateOfProcurable(medication);
            // Published after the set changes so the count subscriber in the constructor sees the
            // new size.
            _orderItemStateUpdates.OnNext(updatedItemState);
        }

        public async Task Continue(CancellationToken canceller = default)
        {
            // Requires at least one selected medication. The alert is not awaited and nothing is
            // added.
            if (SelectedItemsCount <= 0)
            {
                MobileDialogService.Alert("Select medications", "Select some medications to add to your order", "Ok")
                    .FireAndForgetSafeAsync();
                return;
            }

            // The store check runs only when a store id was passed in.
            if (_storeId != null)
            {
                var order = OrderService.CurrentOrder;
                // With no current order the null-conditional yields null, which differs from a
                // non-null _storeId, so the store-change path runs.
                if (order?.Store.StoreId != _storeId)
                {
                    // Builds the store stub from _store.Name, so Store must be set whenever
                    // StoreId is. ShowAlert decides whether the user must confirm the switch.
                    var warning = await OrderService.GetWarningForChangeStore(new StoreStub
                    {
                        StoreId = _storeId,
                        StoreName = _store.Name
                    }, OrderService.CurrentOrder);

                    if (warning.ShowAlert)
                    {
                        if (await MobileDialogService.DisplayNativeAlertAsync(warning.Title, warning.Message, "Change store", "Cancel"))
                        {
                            await OrderService.ChangeStore(new StoreStub
                            {
                                StoreId = _storeId,
                                StoreName = _store.Name
                            });
                        }
                        else
                        {
                            // Declining the store change leaves without adding anything to the
                            // order.
                            await NavigationService.GoBackAsync(useModalNavigation: true);
                            return;
                        }
                    }
                    else
                    {
                        await OrderService.ChangeStore(new StoreStub
                        {
                            StoreId = _storeId,
                            StoreName = _store.Name
                        });
                    }
                }
            }

            // Adds the whole selection, then closes the modal and asks the tabs to show
            // MyOrderPage.
            await OrderService.AddMedicationsToOrder(_selectedItems);
            await NavigationService.GoBackAsync(new NavigationParameters()
            {
                {"TabNavigationRequest", new TabNavigationRequest("MyOrderPage")}
            }, useModalNavigation: true);
        }
    }
}
