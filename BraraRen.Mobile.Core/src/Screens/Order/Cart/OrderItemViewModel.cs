/*
 * Base view model for one cart line: it exposes an order item's name, image, price text and
 * quantity commands, and sends every quantity change to the order service. Increment and decrement
 * both go through SetQuantity, which caps at MaxQuantity and shows a toast when the cap is
 * exceeded, while removal sets the quantity to zero. Subclasses override Image, MaxQuantity,
 * OnOrderItemChanged and the group name to fit their item kind. Item must be assigned before any
 * command runs, since each one reads it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Markers;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Ads;
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Services.Order;
using ReactiveUI;
using Sentry;
using ShoppingApi.Shared.DTO.Order;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using ToastOptions = Xamarin.CommunityToolkit.UI.Views.Options.ToastOptions;

namespace BraraRen.Mobile.Core.Screens.Order.Cart
{
    public class OrderItemViewModel : ReactiveObject, IRegisterAsSelf
    {
        private readonly IOrderService _orderService;
        /// <summary>
        /// Placeholder price text shown until something assigns PriceDisplay; this class never
        /// replaces it itself.
        /// </summary>
        private string _priceDisplay = "$TBC";
        private bool _isBusy;
        private bool _isQuantityChanging;
        private bool _canIncrement;
        private bool _canDecrement;
        private bool _isNewOrder;
        private OrderItem _item;
        
        protected IOrderService OrderService => _orderService;
        public ReactiveCommand<Unit, Unit> DecrementCommand { get; set; }
        public ReactiveCommand<Unit, Unit> IncrementCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RemoveItemCommand { get; set; }
        public bool IsBusy { get => _isBusy; set => this.RaiseAndSetIfChanged(ref _isBusy, value); }
        public bool IsQuantityChanging { get => _isQuantityChanging; set => this.RaiseAndSetIfChanged(ref _isQuantityChanging, value); }
        public bool CanIncrement { get => _canIncrement; set =>  this.RaiseAndSetIfChanged(ref _canIncrement, value); }
        public bool CanDecrement { get => _canDecrement; set => this.RaiseAndSetIfChanged(ref _canDecrement, value); }
        public bool IsNewOrder { get => _isNewOrder; set => this.RaiseAndSetIfChanged(ref _isNewOrder, value); }
        
        public OrderItemViewModel(IOrderService orderService)
        {
            _orderService = orderService;

            RemoveItemCommand = ReactiveCommand.CreateFromTask(RemoveItem).WithGlobalExceptionHandler();
            // Each command reads Item.Quantity when it executes, so the step is relative to the
            // latest item, not the one present at construction.
            IncrementCommand = ReactiveCommand.CreateFromTask(async () => { await SetQuantity(Item.Quantity + 1); }).WithGlobalExceptionHandler();
            DecrementCommand = ReactiveCommand.CreateFromTask(async () => { await SetQuantity(Item.Quantity - 1); }).WithGlobalExceptionHandler();
        }

        public virtual string Name => Item.Name;
        public virtual object Image => "";
        public virtual ImageSource ImageSource { get; }

        /// <summary>
        /// Default cap of one unit: incrementing from 1 asks for 2, which SetQuantity rejects with
        /// a toast, while decrementing from 1 sends 0 and so drops the line.
        /// </summary>
        public virtual int MaxQuantity => 1;

        public string PriceDisplay { get => _priceDisplay; set => this.RaiseAndSetIfChanged(ref _priceDisplay, value); }

        public OrderItem Item
        {
            get => _item;
            set
            {
                this.RaiseAndSetIfChanged(ref _item, value);
                // The hook runs on every assignment, even when RaiseAndSetIfChanged saw an equal
                // value and raised nothing, so overrides must tolerate repeated calls.
                OnOrderItemChanged();
            }
        }

        protected virtual void OnOrderItemChanged()
        {
            
        }

        /// <summary>
        /// Returns null for a null argument; otherwise it deserializes the current item's Data as a
        /// product summary and builds tags from its Extensions, and any exception during that
        /// yields null so a bad payload does not stop the quantity update.
        /// </summary>
        private SponsorTags BuildSponsorTags(JsonElement? json)
        {
            if (json == null)
            {
                return null;
            }
            
            SponsorTags sponsorTags = null;
            
            try
            {
                var productSummaryDto = JsonSerializer.Deserialize<ShoppingApi.Shared.DTO.Product.ProductSummaryDTO>(Item.Data.ToString());
                if (productSummaryDto is not null)
                    sponsorTags = new SponsorTags(productSummaryDto.Extensions.SponsorAdId,
                        productSummaryDto.Extensions.SponsorPageLocation, productSummaryDto.Extensions.SponsorPageViewId);
            }
            catch (Exception)
            {
            }

            return sponsorTags;
        }

        public async Task<int> SetQuantity(int newQuantity)
        {
            // Over the cap nothing is sent and the unchanged current quantity is returned, e.g.
            // MaxQuantity 1 with a request for 2 returns 1.
            if (newQuantity > MaxQuantity)
            {
                ShowToast($"You cannot order more than {MaxQuantity} of this item.");
                return Item.Quantity;
            }

            var qty = Math.Min(newQuantity, MaxQuantity);
            try
            {
                // The flag is cleared in finally so a failed service call cannot leave the view
                // stuck in its changing state; the exception still propagates to the command.
                IsQuantityChanging = true;
                await _orderService.SetEcomItemQuantity((Item as IProcurable), BuildSponsorTags(Item.Data), qty);
            }
            finally
            {
                IsQuantityChanging = false;
            }
            
            return qty;
        }

        
        private async Task RemoveItem(CancellationToken arg)
        {
            try
            {
                IsBusy = true;
                // Removal sends quantity zero with no sponsor tags.
                await _orderService.SetEcomItemQuantity(Item.AsProcurable(), null, 0);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void ShowToast(string message)
        {
            // Resolves the page currently on screen from the main page so the toast appears over
            // whatever is visible.
            var currentPage = Prism.Common.PageUtilities.GetCurrentPage(Application.Current.MainPage);
            var toastOptions = new ToastOptions()
            {
                CornerRadius = 10,
                BackgroundColor = Color.Black.MultiplyAlpha(0.5),
                MessageOptions = new MessageOptions()
                {
                    Font = Font.OfSize("Semibold", 12),
                    Foreground = Color.White,
                    Message = message
                }
            };

            // The toast task is discarded, so callers return without waiting for it and its
            // failures are not observed here.
            _ = currentPage.DisplayToastAsync(toastOptions);
        }

        public virtual string GetGroupNameForItem() => Item.GetCanonicalOrderItemKind().DefaultGroupNameForItemKind();
    }
}
