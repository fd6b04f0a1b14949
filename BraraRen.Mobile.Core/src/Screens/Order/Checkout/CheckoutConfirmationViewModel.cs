/*
 * Drives the checkout confirmation screen by mirroring the order service's current order into
 * Order and deriving display flags and CanContinue from it. The constructor registers the reactive
 * subscriptions first, and InitializeAsync later pins the screen to the "OrderId" navigation
 * parameter and loads the user's first name. The generic preference, the pharmacist agreement and
 * the notes are changed through OrderService.UpdateOrder rather than by editing Order directly.
 * Continue forwards the order id to the collection method page. Popping the page resets the
 * collection method to ClickAndCollect.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Serilog;
using Prism.Navigation;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Screens.Order.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.User;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
	public class CheckoutConfirmationViewModel : ViewModelBase, IHaveOrderService
	{
		private readonly Lazy<IOrderService> _orderService;
		private readonly Lazy<IMobileDialogService> _mobileDialogService;
		private readonly Lazy<IUserService> _userService;
		private readonly Lazy<IScriptListService> _scriptListService;
		/// <summary>
		/// This is null until InitializeAsync reads "OrderId". While it is null, the CurrentOrder
		/// subscription accepts any order; once it is set, only orders with that id reach Order.
		/// </summary>
		private string? _lockedToOrderId;

		private MobileOrder? _order;
		private readonly IOrderItemsListHelper _orderItemsListHelper;
		private bool _canContinue;
		private string? _userFirstName;
		private bool _shouldShowGenericPreferenceToggle;
		private bool _shouldShowPhotoScriptCollectionReminder;
		private bool _shouldShowPaperScriptFromMySLCollectionReminder;
		public override bool GoBackIsAnimated => false;
		public IOrderService OrderService => _orderService.Value;
		public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
		public IUserService UserService => _userService.Value;
		public IScriptListService ScriptListService => _scriptListService.Value;

		public MobileOrder? Order
		{
			get => _order;
			set => this.RaiseAndSetIfChanged(ref _order, value);
		}

		public bool CanContinue
		{
			get => _canContinue;
			set => this.RaiseAndSetIfChanged(ref _canContinue, value);
		}

		public string? UserFirstName
		{
			get => _userFirstName;
			set => this.RaiseAndSetIfChanged(ref _userFirstName, value);
		}

		public bool ShouldShowGenericPreferenceToggle
		{
			get => _shouldShowGenericPreferenceToggle;
			set => this.RaiseAndSetIfChanged(ref _shouldShowGenericPreferenceToggle, value);
		}

		public bool ShouldShowPhotoScriptCollectionReminder
		{
			get => _shouldShowPhotoScriptCollectionReminder;
			set => this.RaiseAndSetIfChanged(ref _shouldShowPhotoScriptCollectionReminder, value);
		}

		public bool ShouldShowPaperScriptFromMySLCollectionReminder
		{
			get => _shouldShowPaperScriptFromMySLCollectionReminder;
			set => this.RaiseAndSetIfChanged(ref _shouldShowPaperScriptFromMySLCollectionReminder, value);
		}

		public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }
		public ReactiveCommand<Unit, Unit> EditNotesCommand { get; set; }

		public ReadOnlyObservableCollection<ObservableGroupedCollection<(CanonicalOrderItemKind, string), OrderItemViewModel, string>> GroupedOrderItems => _orderItemsListHelper.GroupedOrderItems;

		public CheckoutConfirmationViewModel(
			Lazy<ILogger> loggerFactory,
			Lazy<INavigationService> navigationServiceFactory,
			Lazy<IOrderService> orderService,
			Func<CompositeDisposable, INavigationService, bool, bool, OrderItemsListHelper> orderItemsListHelper,
			Lazy<IMobileDialogService> mobileDialogService,
			Lazy<IUserService> userService,
			Lazy<IScriptListService> scriptListService)
			: base(loggerFactory, navigationServiceFactory)
		{
			_orderService = orderService;
			_mobileDialogService = mobileDialogService;
			_userService = userService;
			_scriptListService = scriptListService;
			// The helper gets this view model's Disposables, so its subscriptions are disposed
			// together with this view model's.
			_orderItemsListHelper = orderItemsListHelper(Disposables, navigationServiceFactory.Value, false, true);

			ContinueCommand = CreateCommand(Continue);
			EditNotesCommand = CreateCommand(EditNotes);

			/* Populate current order and notify change after user discards confirmation page and then goes back to it */
			this.WhenAnyValue(x => x.OrderService.CurrentOrder)
				.WhereNotNull()
				.Where(x => _lockedToOrderId is null || x.OrderId == _lockedToOrderId)
				.ObserveOn(SynchronizationContext.Current!) // within dispatch block as doesn't seem to get delivered otherwise
				.Subscribe(x => Order = x)
				.DisposeWith(Disposables);

			/* Navigate on the dispatcher thread when order is empty */

			this.WhenAnyValue(x => x.Order)
				.WhereNotNull()
				.Where(x => x.OrderItems.Count == 0)
				.Where(x => !OrderService.SubmittingOrder)
				.ObserveOn(SynchronizationContext.Current!)
				.Subscribe(_ => NavigateAwayBecauseOrderIsEmpty())
				.DisposeWith(Disposables);

			// Skip(1) drops only the value read at subscription, when no order has been delivered
			// yet; every delivered order, the first included, is checked here.
			this.WhenAnyValue(x => x.Order)
				.Skip(1)
				.WhereNotNull()
				.SelectMany(x => x.ContainsMedicationsWithoutGenericFlagSet(ScriptListService, UserService))
				.Subscribe(x => ShouldShowGenericPreferenceToggle = x)
				.DisposeWith(Disposables);

			// A null OrderItems list gives false, because the null-conditional result is compared
			// with true. Any single PhotoScript item turns the reminder on.
			this.WhenAnyValue(x => x.Order)
				.WhereNotNull()
				.Select(x => x.OrderItems?.Any(i => i.GetOrderItemKind() == OrderItemKind.PhotoScript) == true)
				.Subscribe(x => ShouldShowPhotoScriptCollectionReminder = x)
				.DisposeWith(Disposables);

			// This runs again for every non-null order, so the reminder follows the latest order's
			// paper script state.
			this.WhenAnyValue(x => x.Order)
				.WhereNotNull()
				.Select(x => x.HasPaperScriptFromMySL())
				.Subscribe(x => ShouldShowPaperScriptFromMySLCollectionReminder = x);

			// Continuing is blocked only when the order has pharmacist-only medicines and the
			// agreement is not exactly true. For example, (true, null) gives false, (true, true)
			// gives true and (false, null) gives true.
			this.WhenAnyValue(x => x.Order.OrderContainsPharmacistOnlyMedicines,
									x => x.Order.AgreeToPharmacistOnlyMedicinesRequirement,
									(r, a) => (r, a))
				.Subscribe(x => CanContinue = !x.r || x.a == true)
				.DisposeWith(Disposables);
		}

		/// <summary>
		/// This runs after the constructor's subscriptions exist, so any order delivered before the
		/// id is pinned has already passed the filter unchecked.
		/// </summary>
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);

			// From here on, current orders with a different id are ignored, so a later order
			// cannot replace the one being confirmed.
			_lockedToOrderId = parameters.GetValue<string? >("OrderId");

			UserFirstName = (await UserService.GetCachedUserProfile()).Metadata.GivenName;
			// Order may still be null here if the current order has not been delivered on the
			// dispatcher yet; the Order subscription checks it once it arrives.
			if (this.Order is not null)
				ShouldShowGenericPreferenceToggle = await this.Order.ContainsMedicationsWithoutGenericFlagSet(ScriptListService, UserService);
		}

		protected override async Task PopImpl()
		{
			/* if Order had been submitted then set back to consignment to clear values; will be recalculated when going into practice management */
			try
			{
				// A null current order also triggers the update, because null compared with
				// ClickAndCollect is not equal.
				if (OrderService.CurrentOrder?.CollectionMethod != OrderConsignmentKind.ClickAndCollect)
				{
					await OrderService.UpdateOrder(o => { o.CollectionMethod = OrderConsignmentKind.ClickAndCollect; }, true);
				}
			}
			catch (Exception e)
			{
                // The error is logged and not rethrown, so base.PopImpl still runs and the page
                // still closes.
                Logger.Error(e, "Error resetting order consignment kind");
			}

			await base.PopImpl();
		}

		/// <summary>
		/// This is called only from the empty-order subscription, which skips empty orders while an
		/// order is being submitted. The alert is fire-and-forget and the modal back navigation is
		/// not awaited, so they can overlap.
		/// </summary>
		private void NavigateAwayBecauseOrderIsEmpty()
		{
			MobileDialogService.DisplayNativeAlertAsync("Order empty!", "Taking you back to your cart").FireAndForgetSafeAsync();
			NavigationService.GoBackAsync(useModalNavigation: true);
		}

		/// <summary>
		/// The value reaches the UI only through the order the service publishes afterwards,
		/// because Order itself is not changed here.
		/// </summary>
		public void SetGenericPreference(bool preference)
		{
			OrderService.UpdateOrder(o =>
			{
				o.GenericBrandPreferred = preference;
			});
		}

		/// <summary>
		/// The CanContinue subscription watches this same property on Order, so the button state
		/// follows once the updated order arrives.
		/// </summary>
		public void AgreeToPharmacistOnlyMedicinesRequirement(bool agree)
		{
			OrderService.UpdateOrder(o =>
			{
				o.AgreeToPharmacistOnlyMedicinesRequirement = agree;
			});
		}

		/// <summary>
		/// When CanContinue is false, this shows an alert and stays on the page. Otherwise it
		/// passes the order id so the next page can pin to the same order.
		/// </summary>
		async Task Continue(CancellationToken arg)
		{
			if(!CanContinue)
			{
				await MobileDialogService.DisplayNativeAlertAsync("Accept terms", "You must agree to the Pharmacist Only Medicines Requirement to proceed");
				return;
			}

			await NavigationService.NavigateAsync("CheckoutCollectionMethodPage", new NavigationParameters{ { "OrderId", Order!.OrderId } });
		}

		/// <summary>
		/// The note page opens modally with the current values, and its results come back through
		/// OnNavigatedTo.
		/// </summary>
		async Task EditNotes(CancellationToken arg)
		{
			await NavigationService.NavigateAsync("AddOrderNotePage", new NavigationParameters { { "Notes", Order!.Notes }, { "CallToDiscussOrder", Order!.CallToDiscussOrder } }, useModalNavigation: true);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			//if coming back from the edit notes then just update the notes
			if (parameters.ContainsKey("Notes"))
			{
				OrderService.UpdateOrder(o =>
				{
					o.Notes = parameters.GetValue<string?>("Notes");
					o.CallToDiscussOrder = parameters.GetValue<bool>("CallToDiscussOrder");
				});
			}
		}
	}
}
