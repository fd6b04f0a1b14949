/*
 * Runs a checkout step that offers extra products before the order is confirmed. On initialization
 * it starts the fetch command, which asks the order service for upsell suggestion groups and wraps
 * each product through an injected factory. A subscription on that command's executing flag
 * derives the screen State from Error and Suggestions. Tapping a suggestion either adds one unit
 * to the order or, if the item is already in the order, offers to remove it or set a new quantity.
 * Continue moves on to the confirmation page with the current order's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Screens.Product.SearchCarousel.Suggestions;
using BraraRen.Mobile.Core.Services.Order;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.DTO.Product;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutUpsellViewModel : ViewModelBase, IHaveOrderService
    {
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IPageDialogService> _dialogServiceFactory;
        /// <summary>
        /// Turns each product DTO into the view model shown inside a suggestion group, and is
        /// resolved lazily on first use in PrepareSuggestions.
        /// </summary>
        private readonly Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> _storeProductViewModelFactory;

        public CheckoutUpsellViewModel(Lazy<ILogger> loggerFactory,
                                       Lazy<INavigationService> navigationServiceFactory,
                                       Lazy<IOrderService> orderService,
                                       Lazy<Func<StoreProductSummaryDTO, StoreProductSummaryViewModel>> storeProductViewModelFactory,
                                       Lazy<IPageDialogService> dialogServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _storeProductViewModelFactory = storeProductViewModelFactory;
            this._dialogServiceFactory = dialogServiceFactory;

            ContinueCommand = CreateCommand(Continue);

            FetchSuggestionsCommand = CreateCommand(FetchSuggestions);
            SuggestionTappedCommand = this.CreateCommand<StoreProductSummaryViewModel>(SuggestionTapped);

            ShowProductDetailCommand = this.CreateCommand<StoreProductSummaryViewModel>(ShowProductDetail);

            // State is recomputed on every change of IsExecuting. True gives Fetching, and when it
            // drops to false Error wins over Suggestions, so a null list with no error falls back
            // to Init. FetchSuggestions sets Error and Suggestions before it returns, so both hold
            // their final values when the flag drops. Adding the subscription to Disposables ties
            // its lifetime to the view model.
            Disposables.Add(FetchSuggestionsCommand.IsExecuting.Subscribe(x =>
            {
                State = x
                    ? CheckoutUpsellState.Fetching
                    : Error
                        ? CheckoutUpsellState.Error
                        : Suggestions != null
                        ? CheckoutUpsellState.Success
                        : CheckoutUpsellState.Init;
            }));
        }

        public IOrderService OrderService => _orderService.Value;
        protected IPageDialogService DialogService => _dialogServiceFactory.Value;
        public Func<StoreProductSummaryDTO, StoreProductSummaryViewModel> StoreProductViewModelFactory => _storeProductViewModelFactory.Value;

        List<ProductSuggestionGroupViewModel> _suggestions;
        public List<ProductSuggestionGroupViewModel> Suggestions { get => _suggestions; set => this.RaiseAndSetIfChanged(ref _suggestions, value); }

        bool _error;
        public bool Error { get => _error; set => this.RaiseAndSetIfChanged(ref _error, value); }

        CheckoutUpsellState _state;
        public CheckoutUpsellState State { get => _state; set => this.RaiseAndSetIfChanged(ref _state, value); }

        public ReactiveCommand<Unit, Unit> FetchSuggestionsCommand { get; set; }
        public ReactiveCommand<StoreProductSummaryViewModel, Unit> ShowProductDetailCommand { get; set; }
        public ReactiveCommand<StoreProductSummaryViewModel, Unit> SuggestionTappedCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Subscribe with no handlers only starts the command, so initialization does not wait
            // for the suggestions to arrive.
            FetchSuggestionsCommand.Execute().Subscribe();            
        }

        public async Task FetchSuggestions(CancellationToken arg = default)
        {
            // Both are reset so a retry starts from a clean slate and a failed fetch leaves no
            // earlier groups on screen.
            Error = false;
            Suggestions = null;
            try
            {
                Suggestions = PrepareSuggestions(await OrderService.GetUpsellSuggestionsForOrder());
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to fetch upsell suggestions");
                Error = true;
            }
        }

        /// <summary>
        /// Builds one group view model per DTO, in the same order, and maps each product through
        /// StoreProductViewModelFactory. Any exception thrown here, such as a null list, happens
        /// inside the try in FetchSuggestions and so sets Error.
        /// </summary>
        List<ProductSuggestionGroupViewModel> PrepareSuggestions(List<ProductSuggestionsDTO> suggestions)
        {
            return suggestions.Select(x => new ProductSuggestionGroupViewModel
            {
                SuggestionName = x.SuggestionName,
                SuggestionKind = x.SuggestionKind,
                PreferredProductStyle = x.PreferredProductStyle,
                PreferredResultsStyle = x.PreferredResultsStyle,
                Products = x.Products.Select(y => (StoreProductViewModelFactory(y))).ToList()
            }).ToList();
        }

        async Task ShowProductDetail(StoreProductSummaryViewModel product, CancellationToken arg = default)
        {
            // Passes the product's ProductId, under the key produced by nameof, and its StoreId as
            // navigation parameters.
            await NavigationService.NavigateAsync(nameof(Screens.Product.ProductDetailPageOutsideOfTabbedPage), (nameof(product.Product.ProductId), product.Product.ProductId), ("StoreId", product.Product.StoreId));
        }

        async Task SuggestionTapped(StoreProductSummaryViewModel suggestion, CancellationToken arg = default)
        {
            // An item not yet in the order is added with quantity 1, together with sponsor tags
            // from the product extensions. When Extensions is null, each tag field becomes null.
            if (suggestion.OrderState.Status == ItemInOrderStatus.NotInOrder)
            {
                await OrderService.SetEcomItemQuantity(suggestion, new BraraRen.Mobile.Core.Helpers.Ads.SponsorTags(suggestion.Product.Extensions?.SponsorAdId, suggestion.Product.Extensions?.SponsorPageLocation, suggestion.Product.Extensions?.SponsorPageViewId), 1);
            }
            else
            {
                // Each option pairs the label shown in the dialog with the action run when it is
                // picked.
                var options = new (string, Func<Task>)[] { ("Remove from order", async () =>
               {
                   // Quantity 0 takes the item out of the order, and no sponsor tags are sent.
                   await OrderService.SetEcomItemQuantity(suggestion, null, 0);
               }), ("Update quantity", async () => {
                   // The prompt is prefilled with the current quantity and shows the max hint only
                   // when MaxPurchaseQuantity has a value.
                   var response = await DialogService.DisplayPromptAsync("Update quantity", $"Enter the quantity of this product for your cart{(suggestion.Product.MaxPurchaseQuantity != null ? $" (max: {suggestion.Product.MaxPurchaseQuantity})" : "")}", "Update", "Cancel", keyboardType: KeyboardType.Numeric, initialValue: $"{suggestion.OrderState.Quantity}");

                   // Blank or non-integer input is ignored without a message. For example, "3"
                   // sets the quantity to 3, while "abc" changes nothing.
                   if(!string.IsNullOrWhiteSpace(response))
                   {
                        if (int.TryParse(response, out int responseQty))                        
                        {
                            await OrderService.SetEcomItemQuantity(suggestion, new BraraRen.Mobile.Core.Helpers.Ads.SponsorTags(suggestion.Product.Extensions?.SponsorAdId, suggestion.Product.Extensions?.SponsorPageLocation, suggestion.Product.Extensions?.SponsorPageViewId), responseQty);
                            Logger.Information("Update Qty");
                        }
                   }
               }) };


                var result = await DialogService.Choose("What would you like to do?", options, x => x.Item1);

                // The chosen action runs only when the tuple returned by Choose carries a
                // non-blank label.
                if (!string.IsNullOrWhiteSpace(result.Item1))
                {
                    await result.Item2.Invoke();
                }
            }
        }

        async Task Continue(CancellationToken arg)
        {
            // The "../" prefix makes Prism remove the current page while navigating, so the
            // confirmation page replaces this step, and the current order's id is passed as
            // OrderId.
            await NavigationService.NavigateAsync("../" + nameof(CheckoutConfirmationPage), ("OrderId", OrderService.CurrentOrder.OrderId));
        }
    }
}
