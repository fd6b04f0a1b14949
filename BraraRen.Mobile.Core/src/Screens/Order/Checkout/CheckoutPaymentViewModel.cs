/*
 * Runs the checkout payment step. It copies the order service's current order into Order and lets
 * the user choose offline payment, a saved card for the order's store, or a new card entered
 * through EditCreditCardViewModel, along with a rewards number and a coupon. Reactive
 * subscriptions set up in the constructor recompute CanContinue, keep the card selection flags in
 * step, and push edits back through OrderService.UpdateOrder, mostly with persist false.
 * InitializeAsync locks the screen to the order in the navigation parameters and applies the
 * starting payment method. Continue either alerts on a blocked or failed submission or navigates
 * to the order details page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Selectable;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Rewards;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Style;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.DTO.Store;
using ShoppingApi.Shared.Enum;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
    public class CheckoutPaymentViewModel : ViewModelBase, IHaveOrderService
    {
        /// <summary>
        /// Services are held as Lazy values and are resolved on first access through the properties
        /// below.
        /// </summary>
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IRewardsService> _rewardsService;
        private readonly Lazy<IBrowser> _browser;
        public override bool GoBackIsAnimated => false;

        public IOrderService OrderService => _orderService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        public IUserService UserService => _userService.Value;
        public IRewardsService RewardsService => _rewardsService.Value;
        public IBrowser Browser => _browser.Value;

        /// <summary>
        /// Set from the "OrderId" navigation parameter in InitializeAsync. While it is null, every
        /// non-null current order is copied into Order; once set, only an order with a matching
        /// OrderId is.
        /// </summary>
        private string _lockedToOrderId;

        private MobileOrder _order;
        private string _rewardsNumber;
        private string _coupon;
        private bool _canContinue;
        private bool _burnLoyaltyPoints;
        /// <summary>
        /// Saved cards for the order's store, rebuilt when credit card is chosen and the order has
        /// no details yet. Their Selected flags follow the card number in Order.PaymentDetails.
        /// </summary>
        private List<Selectable<CustomerPaymentMethodDTO>> _paymentMethods;
        private bool _isAddingNewCreditCard;

        public MobileOrder Order { get => _order; set => RaiseAndSetIfChanged(ref _order, value); }
        public string RewardsNumber { get => _rewardsNumber; set => RaiseAndSetIfChanged(ref _rewardsNumber, value); }
        public string Coupon { get => _coupon; set => RaiseAndSetIfChanged(ref _coupon, value); }
        public bool CanContinue { get => _canContinue; set => RaiseAndSetIfChanged(ref _canContinue, value); }
        public bool BurnLoyaltyPoints { get => _burnLoyaltyPoints; set => RaiseAndSetIfChanged(ref _burnLoyaltyPoints, value); }
        public List<Selectable<CustomerPaymentMethodDTO>> PaymentMethods { get => _paymentMethods; set => RaiseAndSetIfChanged(ref _paymentMethods, value); }
        public bool IsAddingNewCreditCard { get => _isAddingNewCreditCard; set => RaiseAndSetIfChanged(ref _isAddingNewCreditCard, value); }
        public UserProfileDTO UserProfile { get; set; }

        public ReactiveCommand<Unit, Unit> ContinueCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SetRewardsNumberCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SetCouponCommand { get; set; }
        public ReactiveCommand<CustomerPaymentMethodDTO, Unit> SetCreditCardCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ViewTermsOfUseCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewPrivacyPolicyCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewCollectionStatementCommand { get; set; }


        public ReactiveCommand<Unit, Unit> ToggleAddNewCreditCardCommand { get; set; }

        public EditCreditCardViewModel EditCreditCardViewModel { get; }


        private bool _canBurnLoyaltyPoints;
        public bool CanBurnLoyaltyPoints { get => _canBurnLoyaltyPoints; set => RaiseAndSetIfChanged(ref _canBurnLoyaltyPoints, value); }

        /// <summary>
        /// False when the profile, its rewards summary or the flag is missing. UserProfile is only
        /// loaded in InitializeAsync, so this is false before then.
        /// </summary>
        public bool IsVerifiedMember => UserProfile?.RewardsSummary?.Verified ?? false;

        private decimal? _estimatedRedemptionDollarAmount;
        public decimal? EstimatedRedemptionDollarAmount { get => _estimatedRedemptionDollarAmount; set => RaiseAndSetIfChanged(ref _estimatedRedemptionDollarAmount, value); }

        /// <summary>
        /// One letter followed by exactly eight digits, ignoring case: "a12345678" matches,
        /// "A1234567" with seven digits does not. The regex is built once, on the first validation.
        /// </summary>
        private readonly Lazy<Regex> _rewardsRegexValidator = new Lazy<Regex>(() =>
        {
            return new Regex("^[A-Z][0-9]{8}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        });

        public CheckoutPaymentViewModel(
            EditCreditCardViewModel editCreditCardViewModel,
            Lazy<Serilog.ILogger> loggerFactory, 
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IOrderService> orderService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IBrowser> browser,
            Lazy<IUserService> userService,
            Lazy<IRewardsService> rewardsService

        ) : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            _mobileDialogService = mobileDialogService;
            _browser = browser;
            _userService = userService;
            _rewardsService = rewardsService;
            EditCreditCardViewModel = editCreditCardViewModel;
            ContinueCommand = CreateCommand(Continue);
            SetRewardsNumberCommand = CreateCommand(SetRewardsNumber);
            SetCouponCommand = CreateCommand(SetCoupon);
            SetCreditCardCommand = CreateCommand<CustomerPaymentMethodDTO>(SetOrChangeCreditCard);
            ToggleAddNewCreditCardCommand = CreateCommand(ToggleAddNewCreditCard);
            ViewTermsOfUseCommand = CreateCommand(ct => ViewTerms("https://shop.example/legal/terms", ct));
            ViewPrivacyPolicyCommand = CreateCommand(ct => ViewTerms("https://shop.example/legal/privacy", ct));
            ViewCollectionStatementCommand = CreateCommand(ct => ViewTerms("https://shop.example/legal/privacy", ct));

            // A change to Order.RewardsNumber refreshes RewardsNumber and the points-burn
            // eligibility. The returned task is not awaited, so the subscription does not wait for
            // the rewards fetch.
            this.WhenAnyValue(x => x.Order.RewardsNumber)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => OnRewardsNumberChanged(x))
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.Order.Coupon)
                .Subscribe(x => Coupon = x)
                .DisposeWith(Disposables);

            // SynchronizationContext.Current is read while the constructor runs, so order updates
            // are marshalled to that thread's context. The Where clause ignores a different
            // current order once the screen is locked.
            this.WhenAnyValue(x => x.OrderService.CurrentOrder)
                .WhereNotNull()
                .Where(x => this._lockedToOrderId == null || x.OrderId == this._lockedToOrderId)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => Order = x);

            // Examples of the result: Delivery with "offline" is false whatever the details;
            // Pickup with "credit_card" and null PaymentDetails is false; Pickup with "offline" is
            // true only if the order holds medication or NDSS items.
            this.WhenAnyValue(all =>
                    all.Order.PaymentMethod, 
                    all => all.Order.PaymentDetails,
                    all => all.Order.CollectionMethod,
                    (m, d, c) => (m, d, c))
                .Select(x =>
                {
                    // Offline payment also requires a medication or NDSS item, and this check runs
                    // before the other two.
                    if (x.m == "offline" && !OrderIsCompatibleWithOfflinePayment(Order))
                    {
                        return false;
                    }

                    return
                        PaymentMethodAndCollectionMethodAreCompatible(x.m, x.c) &&
                        PaymentMethodIsProvidedIfNecessary(x.m, x.d);
                })
                .Subscribe(x => CanContinue = x)
                .DisposeWith(Disposables);

            // Each time the card form's validity flips, the result of GetValidPaymentDetails
            // becomes the order's PaymentDetails through UpdateOrderPaymentMethod. A non-null
            // result also switches the method to credit card.
            this.WhenAnyValue(x => x.EditCreditCardViewModel.DetailsValid)
               .Select(x => this.EditCreditCardViewModel.GetValidPaymentDetails())
               .Subscribe(x => UpdateOrderPaymentMethod(x).FireAndForgetSafeAsync());

            this.WhenAnyValue(x => x.Order.PaymentDetails)
                .Subscribe(x =>
                {
                    // Selects each saved card whose number equals the order's current card number
                    // and deselects the rest.
                    PaymentMethods?.ForEach(pm => pm.Selected = pm?.Item?.Data?.CardNumber == this.Order.PaymentDetails?.CardNumber);
                });

            // The toggle is written straight into the order without persisting. WhenAnyValue also
            // emits the starting value, so the order's flag is set to false when this view model
            // is built.
            this.WhenAnyValue(x => x.BurnLoyaltyPoints)
                .Subscribe(x => OrderService.UpdateOrder(o =>
                {
                    o.BurnLoyaltyPoints = x;
                }, persist: false).FireAndForgetSafeAsync());
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Read before the payment method is applied, so later order emissions are filtered. A
            // missing parameter leaves the screen unlocked.
            _lockedToOrderId = parameters.GetValue<string>("OrderId");
            UserProfile = await UserService.GetCachedUserProfile();
            // onInit true re-applies the method even though it equals Order.PaymentMethod, so
            // saved cards are loaded and a default card can be picked on entry.
            await TrySetPaymentMethod(Order.PaymentMethod, onInit: true);
        }

        /// <summary>
        /// False when OrderItems is null or empty: Any on null yields null, which is not equal to
        /// true.
        /// </summary>
        public static bool OrderIsCompatibleWithOfflinePayment(MobileOrder order)
        {
            return order.OrderItems?.Any(x => x.GetCanonicalOrderItemKind() == CanonicalOrderItemKind.Medication || x.GetOrderItemKind() == OrderItemKind.Ndss) == true;
        }

        private static bool PaymentMethodIsProvidedIfNecessary(string paymentMethod, CreateOrderPaymentDTO paymentDetails)
        {
            // Offline needs no card details. Any other method, including a null one, needs
            // non-null PaymentDetails.
            return paymentMethod == "offline" || paymentDetails is not null;
        }

        /// <summary>
        /// Pickup accepts any payment method, Delivery accepts only "credit_card", and any other
        /// collection kind is rejected.
        /// </summary>
        private static bool PaymentMethodAndCollectionMethodAreCompatible(string paymentMethod, OrderConsignmentKind collectionMethod)
        {
            //Delivery must be paid by credit card
            return collectionMethod == OrderConsignmentKind.Pickup || (collectionMethod == OrderConsignmentKind.Delivery && paymentMethod == "credit_card");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A card entered on another page can come back in this parameter. It is applied as
            // credit card and, unlike the edits made on this page, persisted.
            var payment = parameters.GetValue<CreateOrderPaymentDTO>("CreateOrderPaymentDTO");

            if (payment != null)
            {
                OrderService.UpdateOrder(o =>
                {
                    o.PaymentMethod = "credit_card";
                    o.PaymentDetails = payment;
                }, persist: true).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// For a null number, RewardsNumber becomes null and CanBurnLoyaltyPoints and the estimate
        /// keep their previous values.
        /// </summary>
        private async Task OnRewardsNumberChanged(string newRewardsNumber)
        {
            RewardsNumber = newRewardsNumber;
            if (newRewardsNumber is not null)
            {
                var rewardsResponse = await RewardsService.FetchRewardsSummary(new(), CancellationToken.None) ;
                var customerRewardsSummary = rewardsResponse?.RewardsSummary;
                // Points can be burned only when all of these hold: the summary is verified, its
                // membership number equals the order's number, the balance is positive, the order
                // is not offline, the store allows burning, and the items total at least 3
                // including tax.
                CanBurnLoyaltyPoints = customerRewardsSummary?.Verified == true 
                    && Order.PaymentMethod != "offline"
                    && customerRewardsSummary?.MembershipNumber == newRewardsNumber
                    && customerRewardsSummary?.DollarAmount > 0
                    && _order?.CanStoreBurnLoyaltyPoints == true
                    && _order?.OrderItemsTotalIncludingTax >= 3m;
                // The estimate is the smaller of balance and order total. A 10.00 balance against
                // a 7.50 order gives 7.50; a 5.00 balance against the same order gives 5.00.
                if (CanBurnLoyaltyPoints)
                    EstimatedRedemptionDollarAmount = customerRewardsSummary?.DollarAmount >= _order.OrderItemsTotalIncludingTax ? _order.OrderItemsTotalIncludingTax : customerRewardsSummary?.DollarAmount;
                else
                    EstimatedRedemptionDollarAmount = null;
            }
        }

        /// <summary>
        /// Builds a persistent payment from a saved card and uses its gateway identifier as the
        /// token. The card's Data must be non-null.
        /// </summary>
        private CreateOrderPaymentDTO GetPaymentForSavedPayment(CustomerPaymentMethodDTO paymentMethod)
        {
            return new CreateOrderPaymentDTO()
            {
                Persistent = true,
                Token = paymentMethod.PaymentGatewayIdentifier,
                CardExpiry = paymentMethod.Data.CardExpiry,
                CardNumber = paymentMethod.Data.CardNumber,
                NameOnCard = paymentMethod.Data.CardHolder
            };
        }

        /// <summary>
        /// Passing null clears PaymentDetails but keeps the current method, so a credit card order
        /// cannot continue until new details arrive.
        /// </summary>
        private async Task UpdateOrderPaymentMethod(CreateOrderPaymentDTO newPaymentMethodDto)
        {
            await OrderService.UpdateOrder(o =>
            {
                o.PaymentDetails = newPaymentMethodDto;

                if (newPaymentMethodDto is not null)
                {
                    o.PaymentMethod = "credit_card";
                }
            }, persist: false);
        }

        private async Task SetPaymentMethod(CustomerPaymentMethodDTO customerPaymentMethodDto)
        {
            await UpdateOrderPaymentMethod(GetPaymentForSavedPayment(customerPaymentMethodDto));
        }

        /// <summary>
        /// The checks run in a fixed order: fall back from offline, do nothing if unchanged, set
        /// offline, keep existing card details, then load saved cards. Example on entry with
        /// "credit_card", no details and two saved cards, neither primary: the method is set, no
        /// card is chosen, and the user must pick one.
        /// </summary>
        public async Task TrySetPaymentMethod(string paymentMethod, bool onInit = false)
        {
            // The recursion ends because the second call asks for "credit_card", which cannot
            // enter this branch again.
            if (paymentMethod == "offline" && Order.PaymentMethod == "offline" && !OrderIsCompatibleWithOfflinePayment(Order))
            {
                // Change from offline to credit card without explicit user interaction
                await TrySetPaymentMethod("credit_card", onInit);
                return;
            }

            // Outside initialization, asking for the current method changes nothing, so saved
            // cards are not reloaded.
            if (!onInit && Order.PaymentMethod == paymentMethod)
            {
                //Payment Method already set
                return;
            }

            if (paymentMethod == "offline")
            {
                //Only offline if they can -> this is enforced by per-order theming etc
                await OrderService.UpdateOrder(o => o.PaymentMethod = paymentMethod, persist: false);
                return;
            }

            // Existing details are kept, so a card already entered is neither replaced nor
            // reloaded.
            if (paymentMethod == "credit_card" && Order.PaymentDetails is not null)
            {
                //They already had some payment details. There might be a better way to do this
                await OrderService.UpdateOrder(o => o.PaymentMethod = paymentMethod, persist: false);
                return;
            }

            if (paymentMethod == "credit_card")
            {
                var response = await UserService.GetCachedPaymentMethods();

                // Only cards whose Data.StoreId matches the order's store are offered. A null
                // response or list gives an empty list rather than null, which the Any check below
                // relies on.
                PaymentMethods = Selectable.FromItems(response?.PaymentMethods?
                    .Where(x => x.Data?.StoreId == Order.StoreId)?
                    .ToList() ?? new List<CustomerPaymentMethodDTO>());

                await OrderService.UpdateOrder(o => o.PaymentMethod = paymentMethod, persist: false);

                // With no saved cards the new-card form is opened. The guard matters because
                // calling ToggleAddNewCreditCard while the form is open would close it.
                if (!PaymentMethods.Any())
                {
                    if (!IsAddingNewCreditCard)
                    {
                        await ToggleAddNewCreditCard();
                    }

                    return;
                }

                // A primary card wins. Otherwise a single card is used, and with several
                // non-primary cards nothing is chosen.
                var primaryCard =
                    PaymentMethods.FirstOrDefault(x => x.Item.Primary) ??
                    (PaymentMethods.Count == 1 ? PaymentMethods.First() : null);

                if (primaryCard is null)
                {
                    return;
                }

                await SetPaymentMethod(primaryCard.Item);
                IsAddingNewCreditCard = false;
            }
        }

        /// <summary>
        /// Opening the form clears its fields and the order's PaymentDetails. Closing it leaves
        /// both unchanged.
        /// </summary>
        private async Task ToggleAddNewCreditCard(CancellationToken arg = default)
        {
            IsAddingNewCreditCard = !IsAddingNewCreditCard;

            //Cancel an in progress payment method change / credit card addition 
            if (IsAddingNewCreditCard)
            {
                EditCreditCardViewModel.ClearValues();
                await UpdateOrderPaymentMethod(null);
            }
        }

        /// <summary>
        /// Picking a saved card while the form is open closes the form afterwards. The chosen card
        /// stays in place because closing does not clear the details.
        /// </summary>
        private async Task SetOrChangeCreditCard(CustomerPaymentMethodDTO creditCard, CancellationToken arg = default)
        {
            await SetPaymentMethod(creditCard);

            if (IsAddingNewCreditCard)
            {
                await ToggleAddNewCreditCard();
            }
        }

        private async Task SetRewardsNumber(CancellationToken arg)
        {
            // A null result from the prompt means the user cancelled, and the order is left
            // unchanged.
            var newRewardsNumber = await MobileDialogService.DisplayNativePromptAsync("Rewards Number", "Enter the rewards number to use for this order",
                    RewardsNumber ?? "", keyboardType: KeyboardType.Numeric);

            if (newRewardsNumber is null)
            {
                return;
            }

            if (!_rewardsRegexValidator.Value.IsMatch(newRewardsNumber))
            {
                await MobileDialogService.DisplayNativeAlertAsync("Invalid Rewards Number", "That doesn't look like a valid Rewards number! Please try again.");
                return;
            }

            // Only a number that passed the format check reaches the order, which is then saved
            // without persisting.
            OrderService.CurrentOrder.RewardsNumber = newRewardsNumber;
            await OrderService.SaveOrder(persist: false);
        }

        private async Task SetCoupon(CancellationToken arg)
        {
            var newCoupon = await MobileDialogService.DisplayNativePromptAsync("Coupon", "Enter the coupon to use for this order",
                Coupon ?? "", keyboardType: KeyboardType.Numeric);

            // Any non-null input, including an empty string, is saved as the coupon.
            if (newCoupon is not null)
            {
                OrderService.CurrentOrder.Coupon = newCoupon;
                await OrderService.SaveOrder(persist: false);
            }
        }

        private async Task ViewTerms(string uri, CancellationToken ct)
        {
            // Opens in the system-preferred browser as a page sheet tinted with the app's colours.
            await Browser.OpenAsync(uri, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Styles.Instance.AppColours.Accent,
                PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour
            });
        }

        private async Task Continue(CancellationToken arg)
        {
            // When the step is blocked, only the first failing rule is reported, and missing
            // details take precedence over the delivery rule.
            if (!CanContinue)
            {
                bool isPaymentMethodAndCollectionMethodCompatible = PaymentMethodAndCollectionMethodAreCompatible(Order.PaymentMethod, Order.CollectionMethod);

                //Validate / alert properly
                if (!PaymentMethodIsProvidedIfNecessary(Order.PaymentMethod, Order.PaymentDetails))
                {
                    // The alert is not awaited, so the command completes without waiting for the
                    // user to dismiss it.
                    MobileDialogService.DisplayNativeAlertAsync("Missing payment details", "Please enter a valid payment method to place this order").FireAndForgetSafeAsync();
                }
                else if (!isPaymentMethodAndCollectionMethodCompatible)
                {
                    MobileDialogService.DisplayNativeAlertAsync("Invalid payment method", "Delivery orders must be paid online").FireAndForgetSafeAsync();
                }

                return;
            }

            try
            {
                // SubmitOrder reports failure through a non-blank message. Exceptions are caught
                // by the handler below.
                var (result, errorMessage) = await OrderService.SubmitOrder();

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    Logger.Error("Error submitting order");
                    await MobileDialogService.DisplayNativeAlertAsync("Error submitting order", errorMessage);

                    // A fast-delivery rejection also returns to the previous page with a flag
                    // parameter, which that page can act on.
                    if (OrderExtensions.IsFastDeliveryOrderRejection(errorMessage))
                    {
                        await NavigationService.GoBackAsync(new NavigationParameters
                            {
                                { "Fast Delivery is no longer available", true }
                            });
                    }

                    return;
                }

                // The relative path removes three pages before pushing order details, passing the
                // submitted order and a submission flag.
                await NavigationService.NavigateAsync("../../../OrderDetailsPage", new NavigationParameters
                            {
                                { "Order", result },
                                { "IsSubmission", true }
                            });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error submitting order");
                MobileDialogService.DisplayNativeAlertAsync("Error submitting order", "There was an error submitting your order. Please try again later.").FireAndForgetSafeAsync();
            }

            // Reached after a successful navigation or a caught exception, but not after the early
            // returns.
            Logger.Information($"Continue!");
        }
    }
}
