/*
 * Runs the dashboard screen. The dashboard response is first loaded from cache and then from the
 * server through GetFromCache and Fetch. Alongside it, the code refreshes the rewards summary,
 * profile, payment methods, message counts and offers that the view binds to. Fetch pauses
 * briefly, starts the side requests, and asks for the dashboard of the current order's store or
 * the primary store. It then waits for rewards before loading offers, because the offer list
 * depends on the rewards verified state. Tap commands send elements, offers and suggestions to
 * navigation, the browser or dialogs. Instance fields stop completed-offer dialogs, the what's-new
 * page and the review prompt from repeating, and let one HTTP failure be retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.Dashboard;
using CustomerApi.Shared.DTO;
using BraraRen.DTO;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Messaging;
using BraraRen.DTO.Navigation;
using BraraRen.DTO.NewFeatures;
using BraraRen.DTO.Offers;
using BraraRen.DTO.Order;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Ads;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Dashboard.Models;
using BraraRen.Mobile.Core.Screens.Dashboard.Views;
using BraraRen.Mobile.Core.Screens.HealthProgram.Home;
using BraraRen.Mobile.Core.Screens.More.Bookings.Extensions;
using BraraRen.Mobile.Core.Screens.Offers;
using BraraRen.Mobile.Core.Screens.Product;
using BraraRen.Mobile.Core.Screens.Product.Models;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.Messaging;
using BraraRen.Mobile.Core.Services.Offers;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.Rewards;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Style;
using Refit;
using IDialogService = BraraRen.Mobile.Core.Services.Core.Dialog.IMobileDialogService;
using IErrorHandler = BraraRen.Mobile.Core.Extensions.TaskExtensions.IErrorHandler;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sentry;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using System.Linq.Expressions;
using BraraRen.Mobile.Core.Screens.Messaging.Extensions;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    /// <summary>
    /// Screen-state view model whose payload type is GetAppDashboardResponse. The dashboard data
    /// comes from the GetFromCache and Fetch overrides below, while the bound properties hold the
    /// side data those fetches refresh.
    /// </summary>
    public class DashboardViewModel : ScreenStateV2ViewModel<GetAppDashboardResponse>, IRefreshOnRedemptionOfCGoCode, IRefreshOnSubsequentAppearances
    {
        // ReSharper disable once InconsistentNaming
        public const string UnverifiedRewardsOfferIdentifier = "unverified";

        /// <summary>
        /// Every service is held as a Lazy and reached through the matching property below.
        /// Building the view model therefore resolves none of them, and each is created on first
        /// read and reused afterwards.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IRewardsService> _rewardsService;
        private readonly Lazy<IMessagingService> _messagingService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<ILaunchRoutingService> _launchServiceFactory;
        private readonly Lazy<IPushNotificationService> _pushNotificationService;
        private readonly Lazy<IOfferService> _offerServiceFactory;
        private readonly Lazy<ILogger> _loggerFactory;
        private readonly Lazy<IBrowser> _browser;
        public IUserService UserService => _userService.Value;
        public IOrderService OrderService => _orderService.Value;
        public IRewardsService RewardsService => _rewardsService.Value;
        public IMessagingService MessagingService => _messagingService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;
        public IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public ILaunchRoutingService LaunchService => _launchServiceFactory.Value;
        public IPushNotificationService PushNotificationService => _pushNotificationService.Value;
        public IOfferService OfferService => _offerServiceFactory.Value;
        public IBrowser Browser => _browser.Value;

        public override bool WaitForFetchIfNoCache => false;

        /// <summary>
        /// Raises no change notification. InitializeAsync sets it from cache and FetchUserProfile
        /// replaces it later. Fetch reads its primary store when there is no current order.
        /// </summary>
        public UserProfileDTO? UserProfile { get; set; }

        private CustomerLoyaltyProgramDTO? _rewardsSummary;
        /// <summary>
        /// Set from cache in InitializeAsync and from the server by FetchRewardsSummary.
        /// FetchOffers reads its VerifiedState to decide between the synthetic unverified offer and
        /// the real offer list.
        /// </summary>
        public CustomerLoyaltyProgramDTO? RewardsSummary
        {
            get => _rewardsSummary;
            set => RaiseAndSetIfChanged(ref _rewardsSummary, value);
        }

        private int _unreadMessagesCount;
        /// <summary>
        /// Unread total summed across every message group by FetchMessages. It is 0 when no list
        /// could be read at all.
        /// </summary>
        public int UnreadMessagesCount
        {
            get => _unreadMessagesCount;
            set => RaiseAndSetIfChanged(ref _unreadMessagesCount, value);
        }

        private int _messagesCount;
        /// <summary>
        /// Total message count summed across every message group. It is 0 when neither the cache
        /// nor the server gave a list.
        /// </summary>
        public int MessagesCount
        {
            get => _messagesCount;
            set => RaiseAndSetIfChanged(ref _messagesCount, value);
        }

        private List<CustomerOfferDTO>? _displayedOffers;
        /// <summary>
        /// Null while FetchOffers runs, and also when the offer request fails or returns no offers.
        /// Otherwise it holds either the filtered hero offers or the single synthetic unverified
        /// offer.
        /// </summary>
        public List<CustomerOfferDTO>? DisplayedOffers
        {
            get => _displayedOffers;
            set => RaiseAndSetIfChanged(ref _displayedOffers, value);
        }

        public ReactiveCommand<DashboardSection, Unit> DashboardSectionViewAllTappedCommand { get; set; }
        public ReactiveCommand<DashboardElement, Unit> ActionSummaryCardTappedCommand { get; set; }
        public ReactiveCommand<object, Unit> AddEscriptCommand { get; set; }
        public ReactiveCommand<object, Unit> AddPaperScriptCommand { get; set; }
        public ReactiveCommand<StoreProductSummaryViewModel, Unit> SuggestionTappedCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RewardsFrameTappedCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowMyMessagesCommand { get; set; }
        public ReactiveCommand<CustomerOfferDTO, Unit> OfferTappedCommand { get; set; }
        public ReactiveCommand<StoreProductSummaryViewModel, Unit> ShowProductDetailCommand { get; set; }

        /// <summary>
        /// Offers whose completion dialog has already been shown, matched by Identifier. Each
        /// completion is announced once per instance, however many fetches report it.
        /// </summary>
        private readonly List<CustomerOfferDTO> _completedOffersNotified = new();
        /// <summary>
        /// True until the first OnNavigatedTo. That first call does only the base handling, so a
        /// "Store" parameter is acted on from the second navigation onward.
        /// </summary>
        private bool firstNavigation = true;

        public DashboardViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService, Lazy<IOrderService> orderService,
            Lazy<IMobileDialogService> mobileDialogService, Lazy<IBrowser> browser,
            Lazy<IRewardsService> rewardsService, Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ILaunchRoutingService> launchServiceFactory, Lazy<IMessagingService> messagingServiceFactory,
            Lazy<IPushNotificationService> pushNotificationService, Lazy<IOfferService> offerServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _loggerFactory = loggerFactory;
            _userService = userService;
            _orderService = orderService;
            _mobileDialogService = mobileDialogService;
            _browser = browser;
            _rewardsService = rewardsService;
            _authenticationServiceFactory = authenticationServiceFactory;
            _launchServiceFactory = launchServiceFactory;
            _messagingService = messagingServiceFactory;
            _pushNotificationService = pushNotificationService;
            _offerServiceFactory = offerServiceFactory;

            // Both script commands ignore their parameter and cancellation token and just open a
            // modal page.
            AddEscriptCommand = this.CreateCommand<object>(async (_, ct) => await AddEscript());
            AddPaperScriptCommand = this.CreateCommand<object>(async (_, ct) => await AddPaperScript());
            SuggestionTappedCommand = this.CreateCommand<StoreProductSummaryViewModel, Unit>(SuggestionTapped);
            ActionSummaryCardTappedCommand = this.CreateCommand<DashboardElement, Unit>(SummaryActionCardTapped);
            DashboardSectionViewAllTappedCommand = this.CreateCommand<DashboardSection, Unit>(SectionViewAllTapped);
            ShowProductDetailCommand = this.CreateCommand<StoreProductSummaryViewModel>(ShowProductDetail);
            // These two take only a cancellation token, so they use the parameterless command
            // overload.
            ShowMyMessagesCommand = CreateCommand(ShowMyMessages);
            RewardsFrameTappedCommand = CreateCommand(RewardsFrameTapped);
            OfferTappedCommand = this.CreateCommand<CustomerOfferDTO>(OfferTapped);
        }

        /// <summary>
        /// The synthetic unverified offer goes straight to the rewards page instead of a dialog.
        /// Any other offer opens the offer dialog, and once the dialog task finishes the offers are
        /// reloaded so a change made there shows.
        /// </summary>
        private async Task OfferTapped(CustomerOfferDTO offer, CancellationToken arg)
        {
            if (offer.Identifier == UnverifiedRewardsOfferIdentifier)
            {
                await RewardsFrameTapped(arg);
                return;
            }

            var dialogViewModel = new OfferNotificationViewModel(_loggerFactory, MobileDialogService, OfferService,
                Browser, offer);

            await MobileDialogService.DisplayCustom<OfferNotificationDialogView>(dialogViewModel);
            // FetchOffers first sets DisplayedOffers to null, so the list is briefly empty while
            // it reloads.
            await FetchOffers(RewardsSummary);
        }

        private async Task RewardsFrameTapped(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("MyRewardsPage");
        }

        private async Task ShowProductDetail(StoreProductSummaryViewModel product, CancellationToken arg)
        {
            await NavigationService.NavigateAsync("ProductDetailPage",
                ("ProductId", product.Product.ProductId),
                ("StoreId", product.Product.StoreId));
        }

        private async Task ShowMyMessages(CancellationToken arg)
        {
            await NavigationService.NavigateAsync("MyMessagesPage", useModalNavigation: true);
        }

        /// <summary>
        /// The cached profile and rewards summary are read before the base initialisation runs, so
        /// anything it starts can already see them. A null cached rewards response leaves
        /// RewardsSummary null.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            UserProfile = await UserService.GetCachedUserProfile();
            var response = await RewardsService.GetCachedRewardsSummary();
            RewardsSummary = response?.RewardsSummary;

            await base.InitializeAsync(parameters);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (firstNavigation)
            {
                firstNavigation = false;
                return;
            }

            // Applies only when a later navigation back to this page carries a "Store" value.
            // SetStoreTo may still ask the user to confirm before switching.
            if (parameters?.ContainsKey("Store") ?? false)
            {
                await SetStoreTo(parameters.GetValue<StoreStubDTO>("Store"));
            }
        }

        /// <summary>
        /// Carries out at most one pending notification request per call. A null request means
        /// nothing is pending, and the method returns at once.
        /// </summary>
        public async Task ProcessPendingNotificationRequest()
        {
            var request = PushNotificationService.DequeuePendingNotificationNavigationRequest();
            if (request == null)
            {
                return;
            }

            // An embedded-browser request treats Route as a URL. A tab request selects a tab,
            // passing null parameters when none were given. Every other method navigates, modally
            // only for Modal.
            if (request.NavigationMethod == NavigationMethod.EmbeddedBrowser)
            {
                await Browser.OpenInEmbeddedBrowserAsync(request.Route);
            }
            else if (request.NavigationMethod == NavigationMethod.SelectTab)
            {
                await NavigationService.SelectSelrefenTabAsync(request.Route,
                    request.NavigationParameters?.ToNavigationParameters());
            }
            else
            {
                // Only the plain navigation path waits the 500 ms before navigating. The browser
                // and tab paths act immediately.
                await Task.Delay(TimeSpan.FromMilliseconds(500));
                await NavigationService.NavigateAsync(request.Route,
                    request.NavigationParameters.ToNavigationParameters(),
                    request.NavigationMethod == NavigationMethod.Modal);
            }
        }

        /// <summary>
        /// Tests the element against each kind in turn with separate ifs rather than else-if. An
        /// order summary with a "launch_url" extension therefore first navigates to order details
        /// and then also opens that URL. Elements of no listed kind do nothing, and the method
        /// always ends with Unit for the command.
        /// </summary>
        private async Task<Unit> SummaryActionCardTapped(DashboardElement arg)
        {
            if (arg is OrderSummaryElement orderSummaryElement)
            {
                await NavigationService.NavigateAsync("OrderDetailsPage",
                    new NavigationParameters
                    {
                        { "OrderId", orderSummaryElement.OrderId },
                        { "StoreId", orderSummaryElement.StoreId },
                        { "IsSubmission", false }
                    }, useModalNavigation: true);
            }

            // Reads the extension as a JSON value. The pattern after GetString skips a JSON null,
            // so only a string URL is opened.
            if (arg is OrderSummaryElement { Extensions: not null } && ((OrderSummaryElement)arg).Extensions.TryGetValue("launch_url", out var launchUrl))
                if (launchUrl.GetString() is { } launchUrlString)
                {
                    await Browser.OpenInEmbeddedBrowserAsync(launchUrlString);
                }

            // Marketing tiles dispatch on ActionKind. An unlisted kind, or an empty
            // ActionParameter, leaves the tap without effect.
            if (arg is MarketingContentImageOnlyElement marketingContent)
                switch (marketingContent.ActionKind)
                {
                    case "launch_url":
                        if (!string.IsNullOrEmpty(marketingContent.ActionParameter))
                        {
                            // Opens in the system-preferred browser as a page sheet, tinted with
                            // the app's text-on-primary and accent colours.
                            await Browser.OpenAsync(marketingContent.ActionParameter, new BrowserLaunchOptions
                            {
                                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                                LaunchMode = BrowserLaunchMode.SystemPreferred,
                                TitleMode = BrowserTitleMode.Show,
                                PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour,
                                PreferredToolbarColor = Styles.Instance.AppColours.Accent
                            });
                        }

                        break;
                    case "navigate":
                        if (!string.IsNullOrEmpty(marketingContent.ActionParameter))
                        {
                            // The route string decides whether navigation is modal. For example, a
                            // route containing "usemodalnavigation=TRUE" matches, because the
                            // comparison ignores case, and is pushed modally.
                            await NavigationService.NavigateAsync(marketingContent.ActionParameter, useModalNavigation: marketingContent.ActionParameter.Contains("UseModalNavigation=true", StringComparison.OrdinalIgnoreCase));
                        }

                        break;
                    case "show_dialog":
                        if (!string.IsNullOrEmpty(marketingContent.ActionParameter))
                        {
                            // The action parameter is handed to the dialog service as-is; what it
                            // names is resolved there.
                            await MobileDialogService.DisplayCustom(marketingContent.ActionParameter);
                        }

                        break;
                }

            // A booking opens only when all three hold: CanManageBooking accepts status
            // "scheduled" for its time, the ActionParameter parses as an absolute URI, and the URI
            // check succeeds. A relative or empty parameter does nothing.
            if (arg is BookingSummaryElement bookingSummary && BookingsExtensions.CanManageBooking("scheduled", bookingSummary.BookingAt) && Uri.TryCreate(bookingSummary.ActionParameter, UriKind.Absolute, out _))
            {
                await Browser.OpenInEmbeddedBrowserAsync(bookingSummary.ActionParameter);
            }

            if (arg is AslSummaryElement aslSummary)
            {
                await NavigationService.NavigateAsync("ActiveScriptListHomePage",
                    ("StableIdentifier", aslSummary.StableIdentifier));
            }

            // A health-program tile with an instance id opens that program's dashboard. Without
            // one, it opens the programs home in invitations mode.
            if (arg is HealthProgramSummaryElement summary && summary.InstanceId is { } instanceId)
            {
                await NavigationService.NavigateAsync("HealthProgramDashboardPage",
                    ("InstanceId", instanceId));
            }
            else if (arg is HealthProgramSummaryElement)
            {
                await NavigationService.NavigateAsync("HealthProgramsHomePage",
                    ("HealthProgramMode", HealthProgramHomeMode.Invitations));
            }

            return Unit.Default;
        }

        /// <summary>
        /// "View all" taps finish at once with no action.
        /// </summary>
        private Task<Unit> SectionViewAllTapped(DashboardSection arg)
        {
            return Task.FromResult(Unit.Default);
        }

        private async Task AddEscript()
        {
            // Both script pages are opened modally under BaseNavigationPage.
            await NavigationService.NavigateAsync("BaseNavigationPage/ManualTokenLookupPage", useModalNavigation: true);
        }

        private async Task AddPaperScript()
        {
            await NavigationService.NavigateAsync("BaseNavigationPage/AddPhotoScriptPage", useModalNavigation: true);
        }

        /// <summary>
        /// Returns the cached dashboard with Version cleared. The `with` expression builds a new
        /// value, so the cached object itself keeps its Version. A missing cache entry returns
        /// null.
        /// </summary>
        protected override async Task<GetAppDashboardResponse?> GetFromCache()
        {
            var result = await UserService.GetCachedDashboard();

            if (result is not null)
            {
                result = result with { Version = null };
            }

            return result;
        }

        /// <summary>
        /// Loads the dashboard from the server. Any failure returns a fallback instead of throwing:
        /// null when cancelled or unauthorised, otherwise the cached dashboard, after one retry for
        /// an HTTP error.
        /// </summary>
        protected override async Task<GetAppDashboardResponse?> Fetch(CancellationToken arg)
        {
            try
            {
                //For performance, do an initial (likely to be redundant) delay and then fire and forget checks that are less likely to change
                await Task.Delay(TimeSpan.FromSeconds(.25), arg);


                // The rewards request is started without awaiting so it runs alongside the
                // dashboard request. It is awaited later so its result is ready before the offers
                // are chosen.
                var rwSummary = FetchRewardsSummary();
#pragma warning disable 4014
                // Profile and payment-method refreshes run detached. Their failures do not reach
                // the catch below, and UserProfile may change after this fetch has returned.
                FetchUserProfile().FireAndForgetSafeAsync();
                FetchPaymentMethods().FireAndForgetSafeAsync();
#pragma warning restore 4014
                // Message counts also refresh detached; FetchMessages catches its own errors.
                FetchMessages().FireAndForgetSafeAsync();

                // Prefers the current order's store, then the profile's primary store. With
                // neither, for example no order and no profile, CurrentStoreId is sent as null.
                var storeId = OrderService.CurrentOrder?.StoreId ?? UserProfile?.Stores.FirstOrDefault(x => x.Primary)?.StoreId;

                // The cancellation token reaches only the initial delay and this request; the side
                // fetches are not cancelled with it.
                var response = await UserService.FetchDashboard(new GetDashboardRequestDTO { CurrentStoreId = storeId }, arg);

                // Awaiting here lets a rewards failure fall into the catch below, even though the
                // dashboard response has already arrived.
                await rwSummary;

                // FetchOffers logs its own errors, so an offer failure never fails the fetch.
                await FetchOffers(RewardsSummary);

                // The what's-new check runs once per instance. When it navigates, the review
                // prompt is skipped for this fetch.
                var newFeaturesShown = await CheckForNewFeaturePresentation();

                if (!newFeaturesShown)
                {
                    // do fire and forget instead of awaiting because this could take an extra 15s to timeout (if failing) and is not critical
                    // ReSharper disable once MethodHasAsyncOverload
                    CheckForReviewPrompt().FireAndForgetSafeAsync();
                }



                // A successful fetch clears the retry flag, so the next HTTP failure again gets
                // one retry.
                _retry = false;

                return response;
            }
            catch (Exception e)
            {
                // Once the token is cancelled, every exception returns null with no logging, toast
                // or cache fallback.
                if (arg.IsCancellationRequested)
                {
                    return null;
                }

                Logger.Error(e, "Dashboard Fetch Error");
                SentrySdk.CaptureEvent(new SentryEvent(e) { Level = SentryLevel.Warning });
                // Cases are tried in order, so the guarded HttpRequestException case must come
                // before the plain one, or the retry would repeat without end.
                switch (e)
                {
                    // Cancellation not requested through the token, such as a timed-out HTTP call,
                    // which surfaces as a TaskCanceledException, falls back to the cache without a
                    // toast.
                    case OperationCanceledException:
                        {
                            return await GetFromCache();
                        }
                    // An expired session shows an alert, logs out, and navigates to whatever the
                    // launch routing service now chooses. Development builds append the exception
                    // text to the alert.
                    case ApiException { StatusCode: HttpStatusCode.Unauthorized }:
                        {
                            await MobileDialogService.DisplayNativeAlertAsync("Error",
                                $"Your session has expired, sign in again to continue.{(App.IsDevelopmentBuild ? $"\r\n\r\n{e}" : "")}",
                                "Sign in");
                            await AuthenticationService.Logout(new LogoutRequest(true, null, null), arg);
                            await LaunchService.DetermineLaunchDestination().Navigate(NavigationService);
                            return null;
                        }

                    // Second HTTP failure in a row: shows the toast and returns the cached
                    // dashboard.
                    case HttpRequestException when _retry:
                        TryShowToast("Failed to refresh data");
                        return await GetFromCache();
                    // First HTTP failure: sets the flag and runs Fetch again, which repeats the
                    // delay and the side requests. For example, fail then succeed returns fresh
                    // data and clears the flag, while fail then fail returns the cache with a
                    // toast.
                    case HttpRequestException:
                        _retry = true;
                        return await Fetch(arg);
                    // Any other exception shows the toast and falls back to the cached dashboard.
                    default:
                        {
                            TryShowToast("Failed to refresh data");
                            return await GetFromCache();
                        }
                }
            }
        }

        /// <summary>
        /// Overwrites RewardsSummary with the server value, or with null when the response is null.
        /// Exceptions propagate to the caller.
        /// </summary>
        public async Task FetchRewardsSummary()
        {
            var response = await RewardsService.FetchRewardsSummary(new GetRewardsSummaryRequestDTO());
            RewardsSummary = response?.RewardsSummary;
        }

        public async Task FetchUserProfile()
        {
            var profile = await UserService.FetchUserProfile();
            UserProfile = profile;
        }

        /// <summary>
        /// Starts the payment-method request and returns without waiting for it. Nothing here uses
        /// the result.
        /// </summary>
        public async Task FetchPaymentMethods()
        {
            UserService.FetchPaymentMethods(new GetPaymentMethodsRequestDTO()).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Counts messages from the cached list first, then from the server. If the server call
        /// fails, the cached list is still counted. For example, groups of 3 and 2 messages with 1
        /// and 0 unread give MessagesCount 5 and UnreadMessagesCount 1.
        /// </summary>
        public async Task FetchMessages()
        {
            try
            {
                var messagesResponse = await MessagingService.GetCachedCustomerMessageList();
                var messages = messagesResponse?.Results;

                try
                {
                    messagesResponse = await MessagingService.GetCustomerMessageList(new GetCustomerMessageListRequestDTO());
                    // The list is replaced only after the request returns. A failure here keeps
                    // the cached list for counting.
                    messages = messagesResponse.Results;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Request for customer messages failed");
                    SentrySdk.CaptureEvent(new SentryEvent(e) { Level = SentryLevel.Warning });
                }

                MessagesCount = messages?.Sum(x => x.Messages.Count) ?? 0;
                UnreadMessagesCount = messages?.Sum(x => x.UnreadCount()) ?? 0;
            }
            catch (Exception e)
            {
                // Catches failures of the cache read or the counting itself. The counts then keep
                // their previous values.
                Logger.Error(e, "Displaying customer messages failed");
            }
        }

        /// <summary>
        /// Decides what DisplayedOffers shows from the rewards verified state, compared in lower
        /// case. A null summary or any other state loads real offers. "unset", "unmatched" or
        /// "pending" show only the synthetic offer, whose subtitle differs for "pending".
        /// </summary>
        public async Task FetchOffers(CustomerLoyaltyProgramDTO? rewardsSummary)
        {
            try
            {
                // Cleared first, so a failed request leaves no offers shown rather than a stale
                // list.
                DisplayedOffers = null;
                var verifiedState = rewardsSummary?.VerifiedState?.ToLower();
                if (verifiedState is "unset" or "unmatched" or "pending")
                {
                    // Special case. We don't want to worry about making an offers API that
                    // can show this dynamically, and it could risk drifting out of sync with
                    // what we actually hand out. This matches the desired flag state for
                    // applying points currently. Obviously, don't call environment specific
                    // methods like this at home, kids...

                    CustomerOfferDTO unverifiedRewardsOffer = new()
                    {
                        Identifier = UnverifiedRewardsOfferIdentifier,
                        Headline = "Are 300 BONUS points waiting for you?",
                        Subtitle = verifiedState is "pending" ? "Verify your Rewards account" : "Confirm your rewards number to see",
                        Image = new OfferImage() { SquareUrl = "https://cdn.pharmacy.example/assets/rewards-card-icon.png"},
                        State = "unset"
                    };

                    DisplayedOffers = new List<CustomerOfferDTO>() { unverifiedRewardsOffer };
                }
                else
                {
                    var offersResponse = await OfferService.GetOffers(new GetOffersRequestDTO());
                    // Keeps interactive offers with the "hero" layout whose state is "unset" or
                    // "activated". Completed offers are handled separately below rather than
                    // listed.
                    DisplayedOffers = offersResponse?.Offers?
                        .Where(o => o.Layout == "hero" && o.IsInteractive)
                        .Where(o => o.State is "unset" or "activated")
                        .ToList();

                    // Attempt to find a just-completed
                    var completedOffer = offersResponse?.Offers?
                        .FirstOrDefault(o => o.State == "completed");
                    // Only the first completed offer in the response is passed on. A detached call
                    // means this method does not wait for the dialog.
                    if (completedOffer != null)
                    {
                        // Allow a little more time for artificial emphasis on the processing-to-complete transition
#pragma warning disable 4014
                        ShowCompletedOffer(completedOffer, 1000).FireAndForgetSafeAsync();
#pragma warning restore 4014
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Request for offers failed");
            }
        }

        /// <summary>
        /// Shows a completion dialog once per offer identifier. The offer is recorded before the
        /// delay and the dialog, so an overlapping call for the same offer returns early. After the
        /// dialog, offers are reloaded, which may call back here; the record stops a repeat.
        /// </summary>
        private async Task ShowCompletedOffer(CustomerOfferDTO completedOffer, int delayMs = 1000)
        {
            try
            {
                // Check if we've notified of this offer completion during our lifecycle before
                if (_completedOffersNotified.Any(o => o.Identifier == completedOffer.Identifier))
                {
                    return;
                }
                // If not, add to the list and notify
                _completedOffersNotified.Add(completedOffer);

                // Cosmetic delay to avoid grabbing too heavily from pull-to-refresh animation
                await Task.Delay(TimeSpan.FromMilliseconds(delayMs));

                // Uses the same dialog view model as a tapped offer, so the user sees the same
                // presentation either way.
                var dialogViewModel = new OfferNotificationViewModel(_loggerFactory, MobileDialogService, OfferService,
                    Browser, completedOffer);
                await MobileDialogService.DisplayCustom<OfferNotificationDialogView>(dialogViewModel);
                await FetchOffers(RewardsSummary);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Show completed offer failed");
            }
        }

        /// <summary>
        /// Asks for a review at most once per view-model lifetime. The flag is set only when the
        /// dialog is actually shown, so a failed or declined check is tried again on a later fetch.
        /// A check still waiting for its answer makes a later one (from an overlapping fetch) return.
        /// </summary>
        public async Task CheckForReviewPrompt()
        {
            if (_feedbackRequested || _feedbackChecking)
            {
                return;
            }

            _feedbackChecking = true;
            try
            {
                var feedbackRequestResponse = await UserService.GetFeedbackRequest(new GetFeedbackRequestRequestDTO());
                // Shows the dialog only when the server asks for feedback and the kind is
                // "default". Any other kind is ignored, and the check can run again on a later
                // fetch.
                if (feedbackRequestResponse?.ShouldRequestFeedback == true && feedbackRequestResponse.FeedbackRequestKind == "default")
                {
                    // Set before the dialog is awaited, so checks made while it is open also
                    // return early.
                    _feedbackRequested = true;
                    var feedbackViewModel = new FeedbackViewModel(_loggerFactory, MobileDialogService, UserService, Disposables);
                    await MobileDialogService.DisplayCustom<FeedbackDialogView>(feedbackViewModel);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Request for feedback failed");
            }
            finally
            {
                _feedbackChecking = false;
            }
        }

        /// <summary>
        /// Returns true only when it navigated to the what's-new page. The flag is set before the
        /// cache read, so only the first call per instance looks, even if that call finds nothing
        /// to present.
        /// </summary>
        public async Task<bool> CheckForNewFeaturePresentation()
        {
            if (_newFeaturesChecked)
            {
                return false;
            }

            _newFeaturesChecked = true;

            var featureSetsResponse = await UserService.GetCachedNewFeatureSets();

            // Presents only when PresentLatest is true and at least one feature set exists. A null
            // response or empty list returns false.
            if (featureSetsResponse is not { PresentLatest: true } || featureSetsResponse.FeatureSets is not { } sets ||
                sets.FirstOrDefault() is not { } latestSet)
            {
                return false;
            }

            await NavigationService.NavigateAsync("WhatsNewPage", useModalNavigation: true);
            return true;
        }

        /// <summary>
        /// Set once a review dialog has been shown; after that no further review checks run.
        /// </summary>
        private bool _feedbackRequested = false;
        /// <summary>
        /// True only while a review check awaits its answer, so overlapping fetches start one check
        /// at a time.
        /// </summary>
        private bool _feedbackChecking;
        /// <summary>
        /// Set by the first what's-new check and never cleared.
        /// </summary>
        private bool _newFeaturesChecked = false;
        /// <summary>
        /// Shared between nested Fetch calls: set by the first HTTP failure, cleared by any
        /// success.
        /// </summary>
        private bool _retry;

        /// <summary>
        /// Does nothing beyond prompting until a store is set. A product not yet in the order is
        /// added with quantity 1 and its sponsor tags. One already in the order offers a choice
        /// between removing it and changing its quantity.
        /// </summary>
        private async Task<Unit> SuggestionTapped(StoreProductSummaryViewModel suggestion)
        {
            if (await EnsureStoreSet())
            {
                if (suggestion.OrderState.Status == ItemInOrderStatus.NotInOrder)
                {
                    await OrderService.SetEcomItemQuantity(suggestion, new SponsorTags(suggestion.Product.Extensions?.SponsorAdId, suggestion.Product.Extensions?.SponsorPageLocation, suggestion.Product.Extensions?.SponsorPageViewId), 1);
                }
                else
                {
                    async Task RemoveFromCart() => await OrderService.SetEcomItemQuantity(suggestion, null, 0);
                    async Task UpdateQuantity()
                    {
                        // For example, a maximum of 6 gives " (max: 6)"; no maximum adds nothing.
                        var maxText = suggestion.Product.MaxPurchaseQuantity is { } max ? $" (max: {max})" : "";

                        // The prompt opens pre-filled with the current quantity and a numeric
                        // keyboard.
                        var response = await MobileDialogService.DisplayNativePromptAsync("Update quantity", $"Enter the quantity of this product for your cart{maxText}", $"{suggestion.OrderState.Quantity}", Prism.AppModel.KeyboardType.Numeric, "Update");

                        // Blank or non-numeric input changes nothing. A parsed number is sent as
                        // entered, with no comparison to the maximum here.
                        if (!string.IsNullOrWhiteSpace(response) && Int32.TryParse(response, out var result))
                        {
                            // Like the add path, this call allows Product.Extensions to be
                            // null.
                            await OrderService.SetEcomItemQuantity(suggestion,
                                new SponsorTags(suggestion.Product.Extensions?.SponsorAdId,
                                    suggestion.Product.Extensions?.SponsorPageLocation,
                                    suggestion.Product.Extensions?.SponsorPageViewId), result);
                            Logger.Information("Update Qty");
                        }
                    }

                    // Each option pairs the label shown in the chooser with the action it runs.
                    var options = new (string, Func<Task>)[]
                    {
                        ("Remove from order", RemoveFromCart),
                        ("Update quantity", UpdateQuantity)
                    };

                    var response = await MobileDialogService.Choose(
                        "What would you like to do?",
                        options, x => x.Item1, icon: "history");

                    // A blank label in the returned choice is taken as no selection, so no action
                    // runs.
                    if (!string.IsNullOrWhiteSpace(response.Item1))
                    {
                        await response.Item2();
                    }
                }
            }


            return Unit.Default;
        }

        /// <summary>
        /// Switches the order to the given store. When the order service returns a warning with an
        /// alert, the switch happens only if the user picks "Change". The change outcome is logged
        /// as a structured object.
        /// </summary>
        private async Task SetStoreTo(IStoreStub store)
        {
            var warning = await OrderService.GetWarningForChangeStore(store, OrderService.CurrentOrder);

            if (!warning.ShowAlert || await MobileDialogService.DisplayNativeAlertAsync(warning.Title, warning.Message, "Change", "Cancel"))
            {
                var outcome = await OrderService.ChangeStore(store);
                Logger.Information("{@Outcome}", outcome);
            }
        }

        /// <summary>
        /// With no current store, alerts and opens store selection, then returns false even if a
        /// store is chosen there. The caller's action is not carried out, so the user taps again
        /// once a store is set.
        /// </summary>
        public async Task<bool> EnsureStoreSet()
        {
            if (OrderService.CurrentStore is null)
            {
                await MobileDialogService.DisplayNativeAlertAsync("Select Store", "Our pharmacies are independently owned businesses. Please select your local store to start shopping.", "Ok");

                await ChangeStore();
                return false;
            }

            return true;
        }

        private async Task ChangeStore(CancellationToken arg = default)
        {
            await NavigationService.NavigateAsync(
                "BaseNavigationPage/SelectStorePage",
                useModalNavigation: true);
        }

        /// <summary>
        /// Returns at once. FetchCommand is invoked two seconds later on the observable's
        /// scheduler, and InvokeCommand skips it if the command cannot execute at that moment.
        /// </summary>
        public void OnGoCodeRedeemed()
        {
            // This method is called whenever the user presses "Get" on a community
            // goals cGo code, whether or not it was successful or sympathetic. This
            // method handles cleaning up the state we optimised for presentation
            // when it was just locally accepted - it waits a moment and then requests
            // a refresh from the server so that the counts are based in reality.

            // Small delay to allow API state to be made available to us.
            // 2 seconds should be plenty, most of our lag if any comes from
            // the initial API resster.
            // ReSharper disable once ReactiveStreamsHotColdCall
            Observable.Return(Unit.Default)
                .Delay(TimeSpan.FromSeconds(2d))
                .InvokeCommand(FetchCommand);
        }
    }
}
