/*
 * Keeps a per-customer list of script groups for one screen. Fetching, either from the service
 * without cache or from its cache, stores the response in Scripts. ProcessScriptsResponse then
 * diffs that customer's prescription groups against a DynamicData SourceCache on the main thread.
 * The cache is bound to GroupedMeds, so existing item view models are updated in place rather than
 * recreated. InitializeAsync must supply CustomerSummaryItem before any merge runs, and a static
 * timestamp throttles token refreshes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.ActiveScriptList;
using CustomerApi.Shared.DTO.Prescriptions;
using DynamicData;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using BraraRen.Mobile.Core.Services.TokenLookup;
using Newtonsoft.Json.Linq;
using NodaTime;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Sentry;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public class ManageMyScriptListViewModel : ViewModelBase, IRefreshOnRedemptionOfCGoCode
    {
        /// <summary>
        /// These services and the group view model factory are resolved lazily on first access
        /// through the Lazy fields below, not in the constructor.
        /// </summary>
        public IScriptListService ScriptService
        {
            get
            {
                return _scriptServiceFactory.Value;
            }
        }
        protected Func<AppPrescriptionGroupDTO, ScriptGroupViewModel> ScriptGroupViewModelFactory
        {
            get
            {
                return _scriptGroupViewModelFactory.Value;
            }
        }
        protected ITokenLookupService TokenLookupService
        {
            get
            {
                return _tokenLookupServiceFactory.Value;
            }
        }
        public IMobileDialogService MobileDialogService
        {
            get
            {
                return _mobileDialogServiceFactory.Value;
            }
        }

        readonly Lazy<IScriptListService> _scriptServiceFactory;
        readonly Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> _scriptGroupViewModelFactory;
        readonly Lazy<ITokenLookupService> _tokenLookupServiceFactory;
        readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;

        /// <summary>
        /// Static, so the once-a-day throttle in UpdateTokens holds across every instance of this
        /// view model for the life of the process.
        /// </summary>
        static DateTimeOffset? _lastTokenRefreshTimeStamp;

        protected readonly SourceCache<ScriptGroupViewModel, string> _sourceCache =
            new SourceCache<ScriptGroupViewModel, string>(x => x.ScriptGroupId);

        GetCustomerPrescriptionsResponseDTO _scripts;
        private ReadOnlyObservableCollection<ScriptGroupViewModel> _groupedMeds;
        private CustomerAslSummaryItemDTO _customerSummaryItem;

        public GetCustomerPrescriptionsResponseDTO Scripts
        {
            get => _scripts;
            set => RaiseAndSetIfChanged(ref _scripts, value);
        }

        public ReadOnlyObservableCollection<ScriptGroupViewModel> GroupedMeds => _groupedMeds;

        public ReactiveCommand<ScriptGroupViewModel, Unit> ShowScriptGroupDetailsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GetFromCacheCommand { get; set; }
        public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RefreshIfNotAlreadyRefreshingCommand { get; set; }

        public CustomerAslSummaryItemDTO CustomerSummaryItem
        {
            get => _customerSummaryItem;
            set => RaiseAndSetIfChanged(ref _customerSummaryItem, value);
        }

        public ManageMyScriptListViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IScriptListService> scriptServiceFactory, Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> scriptGroupViewModelFactory, Lazy<ITokenLookupService> tokenLookupServiceFactory, Lazy<IMobileDialogService> mobileDialogServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _scriptServiceFactory = scriptServiceFactory;
            _scriptGroupViewModelFactory = scriptGroupViewModelFactory;
            _tokenLookupServiceFactory = tokenLookupServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;

            ShowScriptGroupDetailsCommand = this.CreateCommand<ScriptGroupViewModel>(ShowScriptGroupDetails);
            GetFromCacheCommand = CreateCommand(DoGetFromCache);
            FetchCommand = CreateCommand(DoFetch);
            RefreshIfNotAlreadyRefreshingCommand = CreateCommand(RefreshIfNotAlreadyRefreshing);

            // Mirrors the cache into GroupedMeds; DisposeMany disposes items as they leave the
            // cache, and the subscription itself ends when Disposables is disposed.
            _sourceCache
                .Connect()
                .Bind(out _groupedMeds)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // If the parameter is absent, CustomerSummaryItem stays null and MergeScripts then
            // throws on ForCustomerId, which ProcessScriptsResponse catches and reports.
            if (parameters.TryGetValue<CustomerAslSummaryItemDTO>("CustomerSummaryItem", out var summaryItem))
            {
                CustomerSummaryItem = summaryItem;
            }
        }

        Task RefreshIfNotAlreadyRefreshing(CancellationToken arg)
        {
            // Goes through InvokeCommand rather than calling DoFetch, so no fetch starts while
            // FetchCommand cannot execute, such as while a previous fetch is still running.
            return Observable.Return(Unit.Default).InvokeCommand(FetchCommand).AsTask();
        }

        private Task ShowScriptGroupDetails(ScriptGroupViewModel medication, CancellationToken arg)
        {
            var parameters = new NavigationParameters
                {
                    { "IsReadOnly", true },
                    { "Script", medication }
                };

            return NavigationService.NavigateAsync("ScriptGroupDetailPage", parameters);
        }

        public void OnGoCodeRedeemed()
        {
            // Starts a fetch without awaiting it; errors inside DoFetch are logged there, so none
            // reach this subscription.
            FetchCommand.Execute().Subscribe();
        }

        public void UpdateTokens(CancellationToken canceller = default)
        {

            // Refreshes only when none has run yet or the last began more than a day ago: after
            // one at 09:00, a call at 08:00 next day is skipped and one at 09:01 proceeds.
            if (_lastTokenRefreshTimeStamp == null ||
                _lastTokenRefreshTimeStamp < DateTimeOffset.Now - TimeSpan.FromDays(1))
            {
                // The timestamp is set before the request starts, so a refresh that fails still
                // counts and blocks further refreshes for a day.
                _lastTokenRefreshTimeStamp = DateTimeOffset.Now;

                TokenLookupService.RefreshTokens(new RefreshTokensRequestDTO(), canceller)
                    .FireAndForgetSafeAsync();
            }
        }

        public async Task DoFetch(CancellationToken canceller = default)
        {
            try
            {
                // Asks only for the "asl" source and bypasses the service's cache; any exception,
                // including cancellation, is logged and swallowed so the command completes
                // normally.
                var result = await ScriptService.FetchCustomerPrescriptionsWithoutCache(new GetCustomerPrescriptionsRequestDTO
                {
                    PrescriptionSources = new List<string>{"asl"} 
                }, canceller);
                Scripts = result;

                await Task.Delay(TimeSpan.FromSeconds(0.5));

                await ProcessScriptsResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when retrieving medications");
            }
        }

        public async Task DoGetFromCache(CancellationToken canceller = default)
        {
            try
            {
                Scripts = await ScriptService.GetCachedCustomerPrescriptions();

                // A null cached response skips processing and leaves GroupedMeds as it was.
                if (Scripts != null)
                {
                    await ProcessScriptsResponse();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when fetching medications from cache");
            }
        }

        async Task ProcessScriptsResponse()
        {
            // Runs on the main thread because editing the source cache raises change notifications
            // on the collection bound as GroupedMeds.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // ToDictionary throws on a repeated CustomerId that Distinct did not remove,
                    // as does a null Customers list; either lands in the catch below and aborts
                    // the merge.
                    var usedCustomers = Scripts.Customers.Distinct().ToDictionary(x => x.CustomerId);

                    MergeScripts(Scripts.Patients);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "ProcessScriptsResponse");
                    SentrySdk.CaptureEvent(new SentryEvent(ex) { Level = SentryLevel.Warning });
                    await MobileDialogService.DisplayNativeAlertAsync("Error", "Something went wrong with displaying your medication data.\r\nIf the issue persists, please contact Customer Service on 1800 000 000 (Monday - Friday, 8:30am - 5pm AEST)", "Ok");
                }
            });
        }

        private void MergeScripts(List<PatientScriptsDTO> patients)
        {
            // Keeps only the prescriptions of patients whose Id matches the summary item's
            // customer; a null Patient short-circuits the chain to null instead of throwing.
            var scriptGroups = patients.Where(x => x.Patient?.Id.Id == CustomerSummaryItem.ForCustomerId)
                .SelectMany(x => x.Prescriptions).ToList();

            // Compares cached view models with incoming groups by id: with A and B cached and B
            // and C received, C is added, A removed and B updated.
            var difference = _sourceCache.Items.Diff(scriptGroups, vm => vm.ScriptGroupId, m => m.PrescriptionGroupId);

            _sourceCache.Edit(c =>
            {
                // An update assigns the new group to the existing view model instead of replacing
                // it, so that item keeps its place and identity in GroupedMeds.
                difference.Apply(c.Items,
                    (ms, m) =>
                    {
                        // Each view model created for an added group is also tied to Disposables,
                        // so it is disposed along with this view model if still alive.
                        var vm = ScriptGroupViewModelFactory(m).DisposeWith(Disposables);
                        c.AddOrUpdate(vm);
                    },
                    (ms, m) =>
                    {
                        m?.Dispose();
                        c.Remove(m);
                    },
                    (ms, old, nu) => { old.ScriptGroup = nu; }
                );
            });
        }
    }
}
