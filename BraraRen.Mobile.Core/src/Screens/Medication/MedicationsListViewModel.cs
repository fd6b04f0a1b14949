/*
 * Shows a customer's medications grouped by customer, filtered into active or history lists by
 * ListMode. A cached list is shown first if there is one, and then a fresh list is fetched. Each
 * response is handled on the main thread: it is turned into a customer dictionary and merged into
 * a source cache keyed by CustomerMedicationId. The cache feeds a DynamicData pipeline that
 * groups, filters, sorts and binds the items to GroupedMeds. Commands handle taps by navigating,
 * toggling a medication in the order, or opening a dialog of quick actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DebugActions.Client;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.Medication;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Services.Medication;
using BraraRen.Mobile.Core.Services.Order;
using Plugin.SharedTransitions;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

// ReSharper disable IdentifierTypo

namespace BraraRen.Mobile.Core.Screens.Medication
{
	public class MedicationsListViewModel : ViewModelBase, IRefreshOnRedemptionOfCGoCode, IRefreshOnSubsequentAppearances
	{
		private readonly Lazy<IMedicationService> _medicationServiceFactory;
		private readonly Lazy<IDebugActionService> _debugActionServiceFactory;
		private readonly Lazy<IOrderService> _orderService;
		private readonly Lazy<IMobileDialogService> _mobileDialogService;
		private readonly Lazy<Func<MedicationDTO, CustomerStubDTO, MedicationViewModel>> _medicationViewModelFactory;

		/// <summary>
		/// Key selector for the cache; a second medication with the same CustomerMedicationId
		/// replaces the first. MergeMedications is the only writer.
		/// </summary>
		private readonly SourceCache<MedicationViewModel, string> _sourceCache =
			new SourceCache<MedicationViewModel, string>(x => x.Medication.CustomerMedicationId);

		#region Services

		public IMedicationService MedicationService => _medicationServiceFactory.Value;

		public IDebugActionService DebugActionService => _debugActionServiceFactory.Value;
		public IOrderService OrderService => _orderService.Value;

		public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

		#endregion

		#region View Model factory methods

		protected Func<MedicationDTO, CustomerStubDTO, MedicationViewModel> MedicationViewModelFactory => _medicationViewModelFactory.Value;

		#endregion

		#region Observable Properties

		/// <summary>
		/// Holds the latest cached or fetched response. ProcessMedicationsResponse reads it later
		/// on the main thread, so it must be assigned before that call.
		/// </summary>
		private GetMedicationListResponseDTO _medications;
		public GetMedicationListResponseDTO Medications
		{
			get => _medications;
			set => RaiseAndSetIfChanged(ref _medications, value);
		}

		/// <summary>
		/// Changing this re-runs the status filter in every group without a new fetch.
		/// </summary>
		private MedicationListMode _listMode;
		public MedicationListMode ListMode
		{
			get => _listMode;
			set => RaiseAndSetIfChanged(ref _listMode, value);
		}

		/// <summary>
		/// True when any medication belongs to a customer other than the Self customer.
		/// </summary>
		private bool _needsGrouping;
		public bool NeedsGrouping
		{
			get => _needsGrouping;
			set => RaiseAndSetIfChanged(ref _needsGrouping, value);
		}

		#endregion

		/// <summary>
		/// Assigned through the out parameter of Bind in the constructor, which is why it can stay
		/// readonly.
		/// </summary>
		private readonly ReadOnlyObservableCollection<ObservableGroupedCollection<CustomerStubDTO, MedicationViewModel, string>> _groupedMeds;
		public ReadOnlyObservableCollection<ObservableGroupedCollection<CustomerStubDTO, MedicationViewModel, string>> GroupedMeds => _groupedMeds;
		/// <summary>
		/// Rebuilt from each response and keyed by CustomerId; null until the first response has
		/// been processed.
		/// </summary>
		public Dictionary<string, CustomerStubDTO> Customers { get; set; }
		public CustomerStubDTO UserCustomer { get; set; }

		#region Commands

		public ReactiveCommand<MedicationViewModel, Unit> ShowMedicationDetailsCommand { get; set; }
		public ReactiveCommand<MedicationViewModel, Unit> AddButtonTappedCommand { get; set; }
		public ReactiveCommand<Unit, Unit> WantToCommand { get; set; }
		public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }
		public ReactiveCommand<Unit, Unit> RefreshIfNotAlreadyRefreshingCommand { get; set; }

		#endregion

		#region Initialisation

		public MedicationsListViewModel(
			Lazy<Serilog.ILogger> loggerFactory,
			Lazy<INavigationService> navigationServiceFactory,
			Lazy<IMedicationService> medicationServiceFactory,
			Lazy<IDebugActionService> debugActionServiceFactory,
			Lazy<Func<MedicationDTO, CustomerStubDTO, MedicationViewModel>> medicationViewModelFactory,
			Lazy<IOrderService> orderService,
			Lazy<IMobileDialogService> mobileDialogService)
			: base(loggerFactory, navigationServiceFactory)
		{
			_medicationServiceFactory = medicationServiceFactory;
			_debugActionServiceFactory = debugActionServiceFactory;
			_medicationViewModelFactory = medicationViewModelFactory;
			_orderService = orderService;
			_mobileDialogService = mobileDialogService;

			ShowMedicationDetailsCommand = ReactiveCommand.CreateFromTask<MedicationViewModel>(ShowMedicationDetails);
			AddButtonTappedCommand = ReactiveCommand.CreateFromTask<MedicationViewModel>(AddButtonTapped);
			WantToCommand = CreateCommand(QuickActions);
			FetchCommand = CreateCommand(DoFetch);
			RefreshIfNotAlreadyRefreshingCommand = CreateCommand(RefreshIfNotAlreadyRefreshing);


			// Emits a new predicate on each ListMode change. For example, an enabled item shows in
			// Active and a disabled one shows in History; any other mode shows nothing.
			IObservable<Func<MedicationViewModel, bool>> statusFilter = 
				this
					.WhenAnyValue(x => x.ListMode)
					.Select(mode => new Func<MedicationViewModel, bool>(
						medication => (!medication.Disabled && mode == MedicationListMode.Active) ||
						              (medication.Disabled && mode == MedicationListMode.History)));

			// Items are grouped by customer. Within a group, due items come first, then items
			// ordered by latest supply date descending; items with no script count as MaxValue and
			// so lead their ties. Last comes brand name, ignoring case. Among groups, the Self
			// customer sorts first, then the others by given name. Past 100 sort changes or 25
			// bind changes, the collection is reset instead of patched. DisposeMany disposes the
			// group collections when they are removed.
			_sourceCache.Connect()
				.Group(x => x.Customer)
				.Transform(g => new ObservableGroupedCollection<CustomerStubDTO, MedicationViewModel, string>(g, statusFilter, Observable.Return(SortExpressionComparer<MedicationViewModel>
					.Descending(x => x.Medication.DueForOrder)
					.ThenByDescending(x => x.LatestScript?.SuppliedOn ?? DateTime.MaxValue)
					.ThenByAscending(x => x.Medication.BrandName.ToLowerInvariant()))))
				.Sort(SortExpressionComparer<ObservableGroupedCollection<CustomerStubDTO, MedicationViewModel, string>>.Descending(a => a.Key.RelationshipKind.Equals(CustomerRelationshipKind.Self)).ThenByAscending(a => a.Key.GivenName), 
					resetThreshold: 100)
				.Bind(out _groupedMeds, resetThreshold: 25)
				.DisposeMany()
				.Subscribe()
				.DisposeWith(Disposables);
		}

		/// <summary>
		/// Goes through FetchCommand, so in ReactiveUI InvokeCommand skips execution while that
		/// command cannot execute, such as during a fetch it is already running.
		/// </summary>
		private Task RefreshIfNotAlreadyRefreshing(CancellationToken arg)
		{
			return Observable.Return(Unit.Default)
				.InvokeCommand(FetchCommand)
				.AsTask();
		}

		/// <summary>
		/// With a cache, the list appears at once and the fetch runs without being awaited. Without
		/// a cache, initialization waits for the fetch.
		/// </summary>
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);
			Medications = await MedicationService.GetCachedMedicationList();
			if (Medications is not null)
			{
				ProcessMedicationsResponse();
				DoFetch().FireAndForgetSafeAsync();
				return;
			}
			await DoFetch();
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			// Only the presence of the key matters; its value is ignored.
			if (parameters.ContainsKey("refresh"))
			{
				Device.InvokeOnMainThreadAsync(() => DoFetch());
			}
		}

		#endregion

		#region ViewModel Implementation

		/// <summary>
		/// Failures, cancellation included, are logged and swallowed. Medications then keeps its
		/// previous value and the list stays as it was.
		/// </summary>
		private async Task DoFetch(CancellationToken canceller = default)
		{
			try
			{
				Medications = await MedicationService.FetchMedicationList(new GetMedicationListRequestDTO(), canceller);
				ProcessMedicationsResponse();
			}
			catch (Exception e)
			{
				Logger.Error(e, "An error occurred when retrieving medications");
			}
		}

		private void ProcessMedicationsResponse()
		{
			// Marshalled to the main thread because it changes bound properties and the cache
			// behind GroupedMeds. Medications is read when the delegate runs, not when it is
			// posted.
			Device.BeginInvokeOnMainThread(() =>
			{
				// ToDictionary throws if two customers share a CustomerId.
				Customers = Medications.Customers.ToDictionary(x => x.CustomerId);
				// UserCustomer is null when no customer has the Self relationship, and then every
				// medication counts as belonging to another customer.
				UserCustomer = Customers.FirstOrDefault(x => x.Value.RelationshipKind == CustomerRelationshipKind.Self).Value;
				// For example, with the Self customer "A" and medications for A, A and B, this is
				// true. An empty list gives false.
				NeedsGrouping = Medications.Medications.Any(x => x.CustomerId != UserCustomer?.CustomerId);
				MergeMedications(Medications.Medications);
			});
		}

		private async Task ShowMedicationDetails(MedicationViewModel medication, CancellationToken arg)
		{
			await NavigationService.NavigateAsync("MedicationDetailPage",
				("medication", medication));
		}

		private async Task AddButtonTapped(MedicationViewModel medication, CancellationToken arg)
		{
			await OrderService.ToggleMedicationInOrder(medication);
		}

		private async Task QuickActions(CancellationToken canceller = default)
		{
			// A triggered debug gesture takes precedence over the options dialog.
			if (DebugActionService != null && await DebugActionService.IsDebugActionGestureTriggered())
			{
				await DebugActionService.InvokeDebugActions(this);
				return;
			}

			await ShowAddAllDueOptions(canceller);
		}

		public async Task ShowAddAllDueOptions(CancellationToken canceller = default)
		{
			var buttons = new List<(string, Func<Task>)>
			{
				("Add ePrescription", async () =>
				{
					NavigationService.NavigateAsync($"{nameof(SharedTransitionNavigationPage)}/ManualTokenLookupPage",
						useModalNavigation: true, animated: true);
				})
			};

			// Flattens all groups and keeps enabled medications that are due. It then collects
			// every store they can be ordered at, one entry per StoreId.
			foreach (var store in GroupedMeds
				.SelectMany(x => x)
				.Where(x => x.Medication.DueForOrder && !x.Disabled)
				.SelectMany(x => x.Medication.AvailableToOrderAt)
				.GroupBy(x => x.StoreId)
				.Select(x => x.First()).ToList()) //First, because the group was done on ID, but dose not guarentee distinct items
			{
				// Each store gets its own button, labelled with the store name after a fixed
				// prefix is removed.
				buttons.Add(($"Add all due at {store.Name.Replace("MelveNor Zalretor ", "")}",
					async () =>
					{
						// UseCachedMedicationsList is passed as true along with the store.
						await NavigationService.NavigateAsync("AddMedsToMyOrderPage",
							new NavigationParameters
							{
								{ "StoreId"      , store.StoreId                 },
								{ "Store"        , store                         },
								{ "UseCachedMedicationsList"  , true },
							}, useModalNavigation: true, animated: true);
					}));
			}

			// The dialog shows each button's Item1 as its label.
			var choice = await MobileDialogService.Choose("What do you want to do?",	buttons, b => b.Item1);

			// A result with a null or blank label runs no action.
			if (!string.IsNullOrWhiteSpace(choice.Item1))
			{
				await choice.Item2();
			}
		}

		#endregion

		#region Model management

		/// <summary>
		/// Compares the current view models with the new DTOs by CustomerMedicationId. The three
		/// callbacks handle added, removed and changed entries. Changed entries get a freshly built
		/// view model rather than being updated in place. The customer lookup yields null for a
		/// CustomerId missing from Customers.
		/// </summary>
		private void MergeMedications(List<MedicationDTO> medications)
		{
			var diff = this._sourceCache.Items.Diff(
				medications,
					vm => vm.Medication.CustomerMedicationId,
					m => m.CustomerMedicationId);
			this._sourceCache.Edit(c => diff.Apply(
				c.Items,
				(ms, m) => c.AddOrUpdate(MedicationViewModelFactory(m, Customers.GetValueOrDefault(m.CustomerId)).DisposeWith(Disposables)),
				// ReSharper disable once ConditionIsAlwaysTrueOrFalse ReSharper disable once ConstantNullCoalescingCondition
				(ms, m) => c.Remove(m), (ms, old, nu) => c.AddOrUpdate(MedicationViewModelFactory(nu, Customers.GetValueOrDefault(nu.CustomerId)))));
		}
		#endregion

		public void OnGoCodeRedeemed()
		{
			// Subscribe is needed because a ReactiveCommand's Execute observable does nothing
			// until subscribed.
			FetchCommand.Execute().Subscribe();
		}
	}
}
