/*
 * Builds the More menu sections once, in the constructor, and then updates two entries in place
 * through public methods. RefreshMyMessagesMenuItem sets the Messages row's subtitle and command
 * from the message lists. GetFeatureFlaggedMenuItems adds the My Script List row to the health
 * section or removes it from there. Every other row gets a command that pushes its page
 * non-modally, while Messages is pushed modally. Logout sets LoggingOut, ends the session and then
 * goes wherever launch routing decides. Each service is resolved from its Lazy on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BraraRen.DTO.Messaging;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Messaging.Extensions;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Feature.FeatureFetcher;
using BraraRen.Mobile.Core.Services.Core.Feature.FeatureService;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.Mobile.Core.Services.Messaging;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.More
{
    /// <summary>
    /// The More tab: one menu row per account screen, the messages row (its subtitle is the unread
    /// count, and it has no command while there are no conversations), the My Script List row that
    /// only shows when the customer's features include it, and Log out.
    /// </summary>
    public class MoreViewModel : ViewModelBase
    {
        private readonly Lazy<IAuthenticationService> _authenticationServiceFactory;
        private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<IMessagingService> _messagingServiceFactory;
        private readonly Lazy<IFeatureFetcher> _featureFetcherFactory;
        private readonly Lazy<IFeatureService> _featureServiceFactory;

        public IAuthenticationService AuthenticationService => _authenticationServiceFactory.Value;
        public ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        public IMessagingService MessagingService => _messagingServiceFactory.Value;
        public IFeatureFetcher FeatureFetcher => _featureFetcherFactory.Value;
        public IFeatureService FeatureService => _featureServiceFactory.Value;

        /// <summary>
        /// These references let the refresh methods edit the same objects that MenuItems already
        /// holds, instead of rebuilding the list. The script list item belongs to no section until
        /// GetFeatureFlaggedMenuItems inserts it.
        /// </summary>
        private readonly MenuSectionModel _healthSection;
        private readonly NavigationMenuItemModel _myMessagesMenuItem;
        private readonly NavigationMenuItemModel _myScriptListMenuItem;

        /// <summary>
        /// MenuItems is assigned only in the constructor. Later changes mutate a section or an item
        /// rather than assign a new list, so they do not go through RaiseAndSetIfChanged here.
        /// </summary>
        private List<MenuSectionModel> _menuItems;
        public List<MenuSectionModel> MenuItems
        {
            get => _menuItems;
            set => RaiseAndSetIfChanged(ref _menuItems, value);
        }

        private bool _loggingOut;
        public bool LoggingOut
        {
            get => _loggingOut;
            set => RaiseAndSetIfChanged(ref _loggingOut, value);
        }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        public MoreViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IAuthenticationService> authenticationServiceFactory,
            Lazy<ILaunchRoutingService> launchRoutingServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IMessagingService> messagingServiceFactory,
            Lazy<IFeatureFetcher> featureFetcherFactory,
            Lazy<IFeatureService> featureServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _authenticationServiceFactory = authenticationServiceFactory;
            _launchRoutingServiceFactory = launchRoutingServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _messagingServiceFactory = messagingServiceFactory;
            _featureFetcherFactory = featureFetcherFactory;
            _featureServiceFactory = featureServiceFactory;

            LogoutCommand = CreateCommand(Logout);

            // Messages open modally like everywhere else; the command stays null until a
            // conversation exists, and the row then shows the "No messages" alert instead.
            _myMessagesMenuItem = new NavigationMenuItemModel { Title = "Messages", Icon = "comments", NavigateTo = "MyMessagesPage" };
            // Built here but not placed in any section; the feature check decides whether it goes
            // in.
            _myScriptListMenuItem = NavigationItem("My Script List (MySL)", "list", "ActiveScriptListHomePage");

            _healthSection = new MenuSectionModel("MY HEALTH",
                NavigationItem("Health Programs", "heart", "HealthProgramsHomePage"),
                NavigationItem("Bookings", "calendar", "MyBookingsPage"),
                NavigationItem("Purchase History", "receipt", "MyPurchaseHistoryPage"));

            MenuItems = new List<MenuSectionModel>
            {
                new MenuSectionModel("MY ACCOUNT",
                    NavigationItem("Profile", "user", "MyProfilePage"),
                    NavigationItem("Pharmacy", "store", "MyPharmacyPage"),
                    _myMessagesMenuItem,
                    NavigationItem("Family Mode", "users", "MyDependantsPage"),
                    NavigationItem("Addresses", "map-marker-alt", "MyAddressPage"),
                    NavigationItem("Payments", "credit-card", "MyPaymentPage")),
                _healthSection,
                new MenuSectionModel("SETTINGS",
                    NavigationItem("Security", "lock", "MySecurityPage"),
                    NavigationItem("Communications", "bell", "MyCommunicationsPage"),
                    NavigationItem("Notification Centre", "inbox", "MyNotificationHistoryPage"),
                    NavigationItem("Support", "question-circle", "MySupportPage"))
            };
        }

        /// <summary>
        /// Each row gets its own command, created once with the row. The page name is stored in
        /// NavigateTo as well, so it can be read again later, as the messages refresh does.
        /// </summary>
        private NavigationMenuItemModel NavigationItem(string title, string icon, string page) => new()
        {
            Title = title,
            Icon = icon,
            NavigateTo = page,
            Command = NavigateToCommand(page)
        };

        /// <summary>
        /// Non-modal unless asked otherwise. The messages row is the only caller here that passes
        /// modal: true.
        /// </summary>
        private ICommand NavigateToCommand(string page, bool modal = false) =>
            CreateCommand(_ => NavigationService.NavigateAsync(page, useModalNavigation: modal));

        /// <summary>
        /// Sets the messages row from the latest message lists, falling back to the cached ones when
        /// the fetch fails: the subtitle counts unread pharmacy messages, and the row only navigates
        /// when there is at least one conversation.
        /// </summary>
        public async Task RefreshMyMessagesMenuItem()
        {
            GetCustomerMessageListResponseDTO response;
            try
            {
                response = await MessagingService.GetCustomerMessageList(new GetCustomerMessageListRequestDTO());
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to fetch the message lists for the More menu");
                // If the fetch throws, the cached lists are used instead. If the cache is null
                // too, the code below treats it as having no conversations.
                response = await MessagingService.GetCachedCustomerMessageList();
            }

            // Null results and null entries reduce to an empty list, so the sum and the Any check
            // below never see null.
            var lists = response?.Results?.Where(x => x != null).ToList() ?? new();
            // For example, two conversations with 2 and 3 unread give a subtitle of "5"; a total
            // of zero clears the subtitle to null.
            var unread = lists.Sum(x => x.UnreadCount());

            _myMessagesMenuItem.Subtitle = unread > 0 ? unread.ToString() : null;
            // ??= keeps a command that already exists, so repeated refreshes do not create a new
            // one each time. Once the lists come back empty the command is cleared.
            if (lists.Any())
                _myMessagesMenuItem.Command ??= NavigateToCommand(_myMessagesMenuItem.NavigateTo, modal: true);
            else
                _myMessagesMenuItem.Command = null;
        }

        /// <summary>
        /// Fetches the customer's feature flags and shows the My Script List row only while the
        /// ASL feature is on. A failed fetch keeps the flags cached from earlier.
        /// </summary>
        public async Task GetFeatureFlaggedMenuItems()
        {
            try
            {
                // A failed fetch is logged and swallowed, and the check below still runs against
                // whatever flags the feature service already holds.
                await FeatureFetcher.FetchUserFeatures();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to fetch feature flags for the More menu");
            }

            var showMyScriptList = await FeatureService.HasFeature(KnownFlag.UserAsl);
            // The Contains check means repeated calls never add the row twice. Insert(0) puts it
            // first in MY HEALTH, above Health Programs.
            var shown = _healthSection.Contains(_myScriptListMenuItem);

            if (showMyScriptList && !shown)
                _healthSection.Insert(0, _myScriptListMenuItem);
            else if (!showMyScriptList && shown)
                _healthSection.Remove(_myScriptListMenuItem);
        }

        private async Task Logout(CancellationToken ct)
        {
            // The page fades out while the session is torn down.
            LoggingOut = true;

            try
            {
                // If this throws, the customer stays on the page: LoggingOut is reset so the page
                // shows again, an alert is shown, and the return skips the navigation below.
                await AuthenticationService.Logout(new LogoutRequest(), ct);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to log out");
                LoggingOut = false;
                await MobileDialogService.DisplayNativeAlertAsync("Log out", "Something went wrong while logging out, please try again.", "OK");
                return;
            }

            // Signed out, launch routing goes back to the first launch page.
            var destination = await LaunchRoutingService.DetermineLaunchDestination(new LaunchContext());
            // The destination navigates itself using this view model's navigation service.
            await destination.Navigate(NavigationService);
        }
    }
}
