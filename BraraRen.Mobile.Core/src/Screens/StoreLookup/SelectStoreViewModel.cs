/*
 * Holds the state behind the store picker: it mirrors the embedded content view model's selected
 * store, keeps the navigation context, and exposes the two commands the page binds by name.
 * InitializeAsync reads the context before passing the same parameters on to the content view
 * model. Both commands do nothing until a store is selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BraraRen.DTO.StoreLookup;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Onboarding;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using System;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Screens.StoreLookup
{
	public partial class SelectStoreViewModel : ObservableViewModelBase
	{
		private readonly SelectStoreContentViewModel _selectStoreContentViewModel;
		private readonly Lazy<IMobileDialogService> _mobileDialogService;

		public SelectStoreContentViewModel ContentViewModel => _selectStoreContentViewModel;

		public IMobileDialogService MobileDialogService => _mobileDialogService.Value;


		public SelectStoreViewModel(
			Lazy<ILogger> loggerFactory,
			Lazy<INavigationService> navigationServiceFactory,
			SelectStoreContentViewModel selectStoreContentViewModel,
			Lazy<IMobileDialogService> mobileDialogService) : base(loggerFactory, navigationServiceFactory)
		{
			_selectStoreContentViewModel = selectStoreContentViewModel;
			_mobileDialogService = mobileDialogService;

			// Keeps SelectedStore in step with the content view model's choice, so the page and
			// the commands only need to watch this class.
			this.WhenAnyValue(x => x.ContentViewModel.SelectedStore)
				.Subscribe(x => SelectedStore = x);
		}

		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			await base.InitializeAsync(parameters);

			// When the parameter is missing, Context stays at its default value.
			if (parameters.TryGetValue<SelectStoreContext>("SelectStoreContext", out var ctx))
				Context = ctx;

			await _selectStoreContentViewModel.InitializeAsync(parameters);
		}

		[ObservableProperty]
		private SelectStoreContext _context;

		[ObservableProperty]
		private StoreStubDTO _selectedStore;

		[RelayCommand]
		public async Task ShopAtStore()
		{
			if (SelectedStore == default)
				return;

			if (!SelectedStore.OnlineShoppingAvailable)
			{
				await MobileDialogService.DisplayNativeAlertAsync("Unavailable", "Online shopping is not available for this store. Please select another to continue", "Ok");
				return;
			}

			// Returns the store to the previous page under the key Store; the second argument is
			// true only in the OrderStore context.
			await NavigationService.GoBackAsync(new Prism.Navigation.NavigationParameters
			{
				{ "Store", SelectedStore }
			}, Context == SelectStoreContext.OrderStore);
		}

		[RelayCommand]
		public async Task ViewStoreDetails()
		{
			if (SelectedStore == default)
				return;

			// Passes both the id and the full store stub, so the profile page receives the stub
			// data along with the id.
			await NavigationService.NavigateAsync("StoreProfilePage", new NavigationParameters
			{
				{ "StoreId", SelectedStore.StoreId },
				{ "Store", SelectedStore }
			});
		}
	}
}
