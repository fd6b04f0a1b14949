/*
 * Runs one store's message thread. It takes the list passed in by navigation, groups its messages
 * by local calendar day, refetches and marks the thread viewed, sends new messages, copies a
 * message to the clipboard and opens the store profile. StoreId is set from the passed list in
 * InitializeAsync, and every service call is keyed on it, so initialisation must finish before the
 * fetches in OnNavigatedTo run. Failures are logged, sent to Sentry and shown as a toast or alert
 * rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Messaging;
using BraraRen.DTO;
using BraraRen.DTO.Messaging;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.StoreLookup.Extensions;
using BraraRen.Mobile.Core.Services.Messaging;
using BraraRen.Mobile.Core.Services.StoreLookup;
using BraraRen.Mobile.Core.Services.User;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Sentry;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Messaging
{
    public class StoreMessagesViewModel : ViewModelBase
    {
        /// <summary>
        /// Each service is resolved only when its property below is first read.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IPageDialogService> _mobileDialogService;
        private readonly Lazy<IMessagingService> _messagingService;
        private readonly Lazy<IStoreLookupService> _storeLookupService;
        private readonly Lazy<IClipboard> _clipboard;

        public IUserService UserService => _userService.Value;
        public IPageDialogService MobileDialogService => _mobileDialogService.Value;
        public IMessagingService MessagingService => _messagingService.Value;
        public IStoreLookupService StoreLookupService => _storeLookupService.Value;
        public IClipboard Clipboard => _clipboard.Value;

        public string StoreId { get; set; }

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => RaiseAndSetIfChanged(ref _isBusy, value);
        }

        /// <summary>
        /// Stays null until a grouping succeeds, and OnNavigatedTo reads this null as "nothing
        /// loaded yet".
        /// </summary>
        private List<IGrouping<DateTime, CustomerMessageDTO>> _groupedStoreMessages;

        public List<IGrouping<DateTime, CustomerMessageDTO>> GroupedStoreMessages
        {
            // Bindings always get a list, but an empty result looks the same as one that never
            // loaded, which is why OnNavigatedTo checks the field instead.
            get => _groupedStoreMessages ?? new List<IGrouping<DateTime, CustomerMessageDTO>>();
            set => RaiseAndSetIfChanged(ref _groupedStoreMessages, value);
        }

        private string _newMessageContent;

        public string NewMessageContent
        {
            get => _newMessageContent;
            set => RaiseAndSetIfChanged(ref _newMessageContent, value);
        }

        private string _storeHoursDisplay;

        public string StoreHoursDisplay
        {
            get => _storeHoursDisplay;
            set => RaiseAndSetIfChanged(ref _storeHoursDisplay, value);
        }


        public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }

        public ReactiveCommand<Unit, Unit> RefreshIfNotAlreadyRefreshingCommand { get; set; }

        public ReactiveCommand<Unit, Unit> SendNewMessageCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ShowStoreInfoCommand { get; set; }

        public StoreMessagesViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Lazy<IPageDialogService> mobileDialogService,
            Lazy<IMessagingService> messagingServiceFactory,
            Lazy<IStoreLookupService> storeLookupService,
            Lazy<IClipboard> clipboard
        ) : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _mobileDialogService = mobileDialogService;
            _messagingService = messagingServiceFactory;
            _storeLookupService = storeLookupService;
            _clipboard = clipboard;

            FetchCommand = CreateCommand(DoFetch);
            RefreshIfNotAlreadyRefreshingCommand = CreateCommand(RefreshIfNotAlreadyRefreshing);
            SendNewMessageCommand = CreateCommand(SendNewMessage);
            ShowStoreInfoCommand = CreateCommand(ShowStoreInfo);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The list must be passed under the "CustomerMessageListDTO" key, and the page title
            // starts out as the store name it carries.
            var messages = parameters.GetValue<CustomerMessageListDTO>("CustomerMessageListDTO");

            ProcessStoreMessages(messages);
            StoreId = messages.StoreId;
            Title = messages.StoreName;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs on every navigation to the page without blocking it, at the same time as the
            // fetch below. If the profile loads, its store name replaces the title set in
            // InitializeAsync.
            FetchStoreInfo().FireAndForgetSafeAsync();

            //If we have some message(s) already don't refresh
            //We will refresh on pull-to-refresh or new message notification
            if (_groupedStoreMessages != null)
            {
                // Messages passed in at initialisation are shown as they are, and only the viewed
                // flag is sent to the server.
                MarkMessagesAsViewed().FireAndForgetSafeAsync();
            }
            else
            {
                DoFetch().FireAndForgetSafeAsync();
            }
        }

        private void ProcessStoreMessages(CustomerMessageListDTO storeMessages)
        {
            try
            {
                // Grouping uses the local date. At UTC+10, for example, messages at 20:00 UTC and
                // at 02:00 the next UTC day (06:00 and 12:00 local) fall into the same group.
                // Groups keep the order in which each day first appears in the input. A null list
                // or null Messages sets the field back to null.
                GroupedStoreMessages = storeMessages?.Messages?.GroupBy(x => x.CreatedAt.ToLocalTime().Date).ToList();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when displaying messages");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
                TryShowToast("An unexpected error occurred when displaying messages.");
            }
        }

        protected override Task GoBackImpl()
        {
            return PopImpl();
        }

        /// <summary>
        /// Goes through FetchCommand rather than calling DoFetch directly: InvokeCommand runs only
        /// when the command can execute, and a ReactiveCommand can't while it is already running,
        /// so a pull-to-refresh during a fetch is dropped.
        /// </summary>
        private Task RefreshIfNotAlreadyRefreshing(CancellationToken arg)
        {
            return Observable
                .Return(Unit.Default)
                .InvokeCommand(FetchCommand)
                .AsTask();
        }

        /// <summary>
        /// Reloads the thread and then marks it viewed. Only the first result of the response is
        /// used, and an empty or null response clears the groups. The finally block always resets
        /// IsBusy.
        /// </summary>
        private async Task DoFetch(CancellationToken canceller = default)
        {
            try
            {
                IsBusy = true;

                var response = await MessagingService
                    .GetCustomerMessageList(new GetCustomerMessageListRequestDTO
                    {
                        StoreId = StoreId,
                    }, canceller);

                ProcessStoreMessages(response?.Results?.FirstOrDefault());

                // Runs only after the list has been processed. It catches its own errors, so a
                // failure here shows a toast and never triggers this method's error alert.
                await MarkMessagesAsViewed(canceller);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when retrieving messages");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
                await MobileDialogService.DisplayAlertAsync("Error", "An error occurred when retrieving messages", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task FetchStoreInfo(CancellationToken canceller = default)
        {
            try
            {
                var storeProfileResponse = await StoreLookupService.FetchStoreProfile(StoreId, canceller);

                // Falls back to an empty string so the bound hours text never shows null.
                StoreHoursDisplay = storeProfileResponse?.Store?.GetTodayTradingHoursDisplay() ?? "";
                Title = storeProfileResponse?.Store?.StoreName;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when retrieving store info");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
                TryShowToast("An error occurred when retrieving store info");
            }
        }

        private async Task MarkMessagesAsViewed(CancellationToken canceller = default)
        {
            try
            {
                // Marks the whole store thread as viewed by StoreId, not individual messages.
                await MessagingService.SetCustomerMessageListAsViewed(new SetCustomerMessageListAsViewedRequestDTO
                {
                    StoreId = StoreId
                }, canceller);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when marking messages viewed");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
                TryShowToast("An error occurred when marking messages as viewed.");
            }
        }

        private async Task SendNewMessage(CancellationToken canceller)
        {
            try
            {
                // Empty or whitespace-only input is rejected before IsBusy is set and before any
                // network call.
                if (string.IsNullOrWhiteSpace(NewMessageContent))
                {
                    TryShowToast("Please enter a message to send");
                    return;
                }

                IsBusy = true;

                await MessagingService.AddCustomerMessage(new AddCustomerMessageRequestDTO
                {
                    StoreId = StoreId,
                    Content = NewMessageContent,
                }, canceller);

                // The input is cleared only after the send succeeds, so a failed send leaves the
                // text in place to retry.
                NewMessageContent = "";

                // DoFetch handles its own errors, so this method's catch block only ever reports
                // failures of the send itself. The refetch makes the sent message appear in the
                // groups.
                await DoFetch(canceller);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when retrieving messages");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
                await MobileDialogService.DisplayAlertAsync("Error", "An error occurred when sending the message.", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Copies the message text to the clipboard. A failure is only logged and reported to
        /// Sentry; the user sees no toast.
        /// </summary>
        public async Task SelectMessage(CustomerMessageDTO message)
        {
            try
            {
                await Clipboard.SetTextAsync(message.Content);
                TryShowToast("Message copied to clipboard");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred accessing clipboard");
                SentrySdk.CaptureEvent(new SentryEvent(ex) {Level = SentryLevel.Error});
            }
        }

        public async Task ShowStoreInfo(CancellationToken canceller)
        {
            // StoreId is passed as a navigation parameter, so the profile page loads the same
            // store as this thread.
            await NavigationService.NavigateAsync("StoreProfilePage", new NavigationParameters
            {
                { "StoreId", StoreId },
                { "useModalNavigation", true },
            }, useModalNavigation: true);
        }

        public override bool OnNotificationReceived(string category, Dictionary<string, string> data)
        {
            base.OnNotificationReceived(category, data);

            // A notification counts as handled only when it is in the "message" category and its
            // store_id matches this thread. Notifications for other stores return false.
            if (category == "message" && data.TryGetValue("store_id", out var store) && store != null && store == StoreId)
            {
                // Execute is cold, so Subscribe is what actually starts the fetch; it is not
                // awaited.
                FetchCommand.Execute().Subscribe();
                return true;
            }

            return false;
        }
    }
}
