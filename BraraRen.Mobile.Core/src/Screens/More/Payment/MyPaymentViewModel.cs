/*
 * Shows the user's saved payment methods and lets them set or unset one as primary, or remove one.
 * The base screen-state class fills Data from GetFromCache or Fetch. Each new Data list is diffed
 * by CustomerPaymentMethodId into a SourceCache, which DynamicData binds to the read-only
 * PaymentMethods collection. EditPayment offers a two-option dialog, sends the chosen update
 * through the user service, and then runs FetchCommand again. Navigating back with a
 * "RemovePayment" parameter drops that item locally before the same re-fetch.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using BraraRen.DTO.Payment;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.User;
using ReactiveUI;
using Serilog;
using Prism.Common;
using Prism.Navigation;
using Sentry;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Payment
{
    public class MyPaymentViewModel : ScreenStateViewModel<List<CustomerPaymentMethodDTO>>, IRefreshOnSubsequentAppearances
    {
        private readonly Lazy<IUserService> _userService;
        private readonly Lazy<IMobileDialogService> _mobileDialogService;

        private readonly ReadOnlyObservableCollection<CustomerPaymentMethodDTO> _paymentMethods;
        /// <summary>
        /// Items are keyed by CustomerPaymentMethodId, so an item with an id already in the cache
        /// replaces the earlier one instead of adding a duplicate.
        /// </summary>
        private readonly SourceCache<CustomerPaymentMethodDTO, string> _sourceCache = new SourceCache<CustomerPaymentMethodDTO, string>(x => x.CustomerPaymentMethodId);

        public IUserService UserService => _userService.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        public MyPaymentViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IUserService> userService,
            Lazy<IMobileDialogService> mobileDialogService) : base(loggerFactory, navigationServiceFactory)
        {
            _userService = userService;
            _mobileDialogService = mobileDialogService;
            
            EditPaymentCommand = CreateCommand<CustomerPaymentMethodDTO>(EditPayment);

            // A change set of more than 25 changes resets the bound collection instead of
            // replaying each change one by one.
            _sourceCache
                .Connect()
                .Bind(out _paymentMethods, 25)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);

            // A null Data becomes an empty list, so MergeResults then removes every shown item.
            // Results are delivered on the synchronization context that is current when the
            // constructor runs, so the bound collection is changed on that thread.
            this.WhenAnyValue(x => x.Data)
                .Select(x => x ?? new List<CustomerPaymentMethodDTO>())
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(MergeResults)
                .DisposeWith(Disposables);
        }

        protected override async Task<List<CustomerPaymentMethodDTO>> GetFromCache()
        {
            var response = await UserService.GetCachedPaymentMethods();

            // A missing cached response or list gives null here, which the Data pipeline treats as
            // an empty list.
            return response?.PaymentMethods?.ToList();
        }

        protected override async Task<List<CustomerPaymentMethodDTO>> Fetch(CancellationToken ct)
        {
            var requestDTO = new GetPaymentMethodsRequestDTO();
            var response = await UserService.FetchPaymentMethods(requestDTO, ct);

            return response.PaymentMethods;
        }

        public ReactiveCommand<CustomerPaymentMethodDTO, Unit> EditPaymentCommand { get; set; }

        public ReadOnlyObservableCollection<CustomerPaymentMethodDTO> PaymentMethods => _paymentMethods;

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // With no parameters this returns before the re-fetch at the end of the method.
            if (!parameters.Any())
            {
                return;
            }

            var removePayment = parameters.GetValue<CustomerPaymentMethodDTO>("RemovePayment");

            if (removePayment is not null)
            {
                // The match is by id, so the passed object need not be the same instance held in
                // the cache; Remove then gets the cached item.
                var payment = _sourceCache.Items.FirstOrDefault(x => x.CustomerPaymentMethodId == removePayment.CustomerPaymentMethodId);

                if (payment is not null)
                {
                    _sourceCache.Remove(payment);
                }
            }
            
            // Execute returns a cold observable, so this Subscribe is what actually starts the
            // fetch.
            FetchCommand.Execute().Subscribe();
        }

        protected async Task EditPayment(CustomerPaymentMethodDTO payment, CancellationToken arg = default)
        {
            // For a primary method the first option reads "Unset this as your primary payment
            // method"; otherwise it starts with "Set".
            string prefix = (payment.Primary ? "Unset" : "Set");

            (string Text, Func<Task> Action)[] values = new (string Text, Func<Task> Action)[]
            {
                ($"{prefix} this as your primary payment method", () => TogglePaymentPrimaryStatus(payment)),
                ($"Remove this payment method", () => RemovePaymentMethod(payment))
            };

            (string Text, Func<Task> Action) action = await MobileDialogService.Choose(
                "What do you want to do?",
                values,
                x => x.Text,
                null,
                null,
                "credit-card");

            // Both options built above have text, so a blank Text here means the dialog gave back
            // neither of them, and nothing is done.
            if (string.IsNullOrWhiteSpace(action.Text))
            {
                return;
            }

            // A failure in either action is logged, sent to Sentry as a warning and shown in an
            // error dialog that is not awaited; it is not rethrown.
            try
            {
                await action.Action();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "updating payment method");

                SentrySdk.CaptureEvent(new SentryEvent(ex)
                {
                    Level = SentryLevel.Warning
                });

                MobileDialogService.ShowError("updating your payment methods").FireAndForgetSafeAsync();
            }
        }
        
        private async Task TogglePaymentPrimaryStatus(CustomerPaymentMethodDTO payment)
        {
            var requestDTO = new UpdatePaymentMethodRequestDTO
            {
                CustomerPaymentMethodId = payment.CustomerPaymentMethodId,
                Primary = !payment.Primary
            };

            // CancellationToken.None means the command's token cannot cancel this update, and the
            // response is not inspected.
            var response = await UserService.UpdatePaymentMethod(requestDTO, CancellationToken.None);
            
            FetchCommand.Execute().Subscribe();
        }

        private async Task RemovePaymentMethod(CustomerPaymentMethodDTO payment)
        {
            var requestDTO = new UpdatePaymentMethodRequestDTO
            {
                CustomerPaymentMethodId = payment.CustomerPaymentMethodId,
                Deleted = true
            };

            // Deletion is sent as an update with Deleted set. Nothing is removed locally here; the
            // item leaves the list only when a fetched list without it reaches MergeResults.
            var response = await UserService.UpdatePaymentMethod(requestDTO, CancellationToken.None);
            
            FetchCommand.Execute().Subscribe();
        }

        private void MergeResults(List<CustomerPaymentMethodDTO> addresses)
        {
            // Both sides are keyed on CustomerPaymentMethodId. For example, shown ids {a, b}
            // against new ids {b, c} gives a as removed, c as added and b as a possible update.
            var diff = PaymentMethods.Diff(addresses, c => c.CustomerPaymentMethodId, c => c.CustomerPaymentMethodId);

            // The diff is applied inside one Edit, so all changes reach the bound collection as
            // one change set. Added and updated items go through AddOrUpdate, and removed ones go
            // through Remove.
            _sourceCache.Edit(x => diff.Apply(
                PaymentMethods,
                (ms, p) => x.AddOrUpdate(p),
                (ms, m) => x.Remove(m),
                (ms, old, nu) => x.AddOrUpdate(nu)));
        }
    }
}
