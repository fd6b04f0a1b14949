/*
 * View model for a screen listing a customer's message threads grouped by store. InitializeAsync
 * shows the cached list first, and OnNavigatedTo then starts a background fetch that replaces it
 * with a fresh one. A refresh command runs the same fetch but returns early while FetchCommand is
 * busy, and it sets IsBusy around the fetch. Picking a thread navigates to StoreMessagesPage with
 * that thread as a navigation parameter. Fetch failures are logged and reported to Sentry instead
 * of being rethrown.
 */
using CustomerApi.Shared.DTO.Messaging;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Messaging;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BraraRen.Mobile.Core.Screens.Messaging
{
    public class MyMessagesViewModel : ViewModelBase
    {
        /// <summary>
        /// Services are wrapped in Lazy and resolved only on first access through the matching
        /// properties.
        /// </summary>
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IPageDialogService> _mobileDialogService;
        private readonly Lazy<IMessagingService> _messagingService;
        private bool _isBusy;
        private List<CustomerMessageListDTO> _messageLists;

        public IUserService UserService => _userService.Value;
        public IPageDialogService MobileDialogService => _mobileDialogService.Value;
        public IMessagingService MessagingService => _messagingService.Value;
        public bool IsBusy { get => _isBusy; set => RaiseAndSetIfChanged(ref _isBusy, value); }
        /// <summary>
        /// The list is replaced as a whole rather than changed in place, so RaiseAndSetIfChanged
        /// raises a change notification whenever a fetch returns a new list.
        /// </summary>
        public List<CustomerMessageListDTO> MessageLists { get => _messageLists; set => RaiseAndSetIfChanged(ref _messageLists, value); }
        public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RefreshIfNotAlreadyRefreshingCommand { get; set; }
        public ReactiveCommand<CustomerMessageListDTO, Unit> ShowStoreMessagesCommand { get; set; }

        public MyMessagesViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Lazy<IPageDialogService> mobileDialogService,
            Lazy<IMessagingService> messagingServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _mobileDialogService = mobileDialogService;
            _messagingService = messagingServiceFactory;

            FetchCommand = CreateCommand(DoFetch);
            RefreshIfNotAlreadyRefreshingCommand = CreateCommand(RefreshIfNotAlreadyRefreshing);
            ShowStoreMessagesCommand = this.CreateCommand<CustomerMessageListDTO>(ShowStoreMessages);
        }

        public async Task ShowStoreMessages(CustomerMessageListDTO storeMessages, CancellationToken arg)
        {
            // The selected DTO goes under the key nameof(CustomerMessageListDTO), so the target
            // page must read it back with that same key.
            await NavigationService.NavigateAsync(nameof(StoreMessagesPage), new NavigationParameters
            {
                { nameof(CustomerMessageListDTO), storeMessages }
            }, true, true);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            var cachedResponse = await MessagingService.GetCachedCustomerMessageList();
            // When there is no cached response, the null-conditional sets MessageLists to null
            // instead of throwing.
            MessageLists = cachedResponse?.Results;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The fetch is not awaited, so navigation completes right away and the cached list
            // stays visible until the network result arrives.
            DoFetch().FireAndForgetSafeAsync();
        }

        protected override Task GoBackImpl()
        {
            return base.PopImpl();
        }

        private async Task RefreshIfNotAlreadyRefreshing(CancellationToken arg)
        {
            // A ReactiveCommand reports that it cannot execute while it is already running, so a
            // refresh is skipped while FetchCommand is in flight.
            if (((ICommand)FetchCommand).CanExecute(null) is false)
            {
                return;
            }

            IsBusy = true;

            await DoFetch(arg);

            // DoFetch catches all exceptions, so this line is still reached after a failed fetch
            // and IsBusy is cleared.
            IsBusy = false;
        }

        private async Task DoFetch(CancellationToken canceller = default)
        {
            try
            {
                var response = await MessagingService.GetCustomerMessageList(new BraraRen.DTO.Messaging.GetCustomerMessageListRequestDTO(), default);
                // A null response also clears the list.
                MessageLists = response?.Results;
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when retrieving messages");
                Sentry.SentrySdk.CaptureEvent(new Sentry.SentryEvent(e) { Level = Sentry.SentryLevel.Error });
            }
        }
    }
}
