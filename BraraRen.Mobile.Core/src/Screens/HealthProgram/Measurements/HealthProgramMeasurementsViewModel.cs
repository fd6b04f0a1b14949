/*
 * Loads a health program dashboard, then loads the customer's measurements for each distinct
 * measurement kind, from cache or network, and wraps each response in a MeasurementsViewModel.
 * MeasurementsDefinition is assigned before base.InitializeAsync runs, and GetFromCache and Fetch
 * both read it. A subscription on Data keeps one kind selected, and SelectMeasurement sets
 * IsSelected on every item to match. Tapping a row or logging a new value opens
 * AddMeasurementsPage modally. When that modal pops back, OnPoppingTo triggers a refetch.
 * MeasurementsViewModel turns one response into a kind, a humanized title and a newest-first list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Nito.Disposables.Internals;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Xamarin.Essentials.Interfaces;
using CancellationToken = System.Threading.CancellationToken;
using IBrowser = Xamarin.Essentials.Interfaces.IBrowser;
using BraraRen.Mobile.Core.Style;
using System.Reactive.Linq;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Dialogs;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Dialogs.WaistMeasurement;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Measurements
{
    public class HealthProgramMeasurementsViewModel : ScreenStateViewModel<List<MeasurementsViewModel>>, IEarlyModalPopListener
    {
        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved on the first read of its property
        /// rather than in the constructor.
        /// </summary>
        readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
        readonly Lazy<IBrowser> _browserFactory;
        readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;

        public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
        public IBrowser Browser => _browserFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        public string InstanceId { get; set; }
        public GetCustomerHealthProgramDashboardResponse Dashboard { get; set; }
        public ProgramMeasurementsDefinition MeasurementsDefinition { get; set; }

        string? _selectedMeasurementKind;

        public string? SelectedMeasurementKind
        {
            get => _selectedMeasurementKind;
            set => this.RaiseAndSetIfChanged(ref _selectedMeasurementKind, value);
        }

        public ReactiveCommand<MeasurementsViewModel, Unit> MeasurementKindSelectedCommand { get; }
        public ReactiveCommand<MeasurementDTO, Unit> MeasurementTappedCommand { get; }
        public ReactiveCommand<Unit, Unit> LogMeasurementCommand { get; }
        public ReactiveCommand<Unit, Unit> MeasurementHelpCommand { get; }

        /// <summary>
        /// MeasurementHelp only acts for "waist", the one kind marked true here; any other key
        /// reads as missing.
        /// </summary>
        public Dictionary<string, bool> MeasurementKindHasHelp { get; } = new Dictionary<string, bool>();

        public HealthProgramMeasurementsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IHealthProgramService> healthProgramServiceFactory,
            Lazy<IBrowser> browserFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory
            ) : base(loggerFactory, navigationServiceFactory)
        {
            _healthProgramServiceFactory = healthProgramServiceFactory;
            _browserFactory = browserFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;

            MeasurementKindHasHelp["waist"] = true;
            MeasurementTappedCommand = CreateCommand<MeasurementDTO>(OnMeasurementTapped);
            MeasurementKindSelectedCommand = CreateCommand<MeasurementsViewModel>(SelectMeasurement);
            LogMeasurementCommand = CreateCommand(LogMeasurement);
            MeasurementHelpCommand = CreateCommand(MeasurementHelp);

            // select a kind initially
            this
                .WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async d =>
                {
                    // This runs on the synchronization context captured at construction for each
                    // non-null Data. With nothing selected it picks the first item, for example
                    // waist out of [waist, weight]. Otherwise it reapplies the kind already
                    // chosen. First throws on an empty list, or when that kind is no longer in
                    // Data; the catch swallows it, so the selection is left as it was.
                    try
                    {
                        if (SelectedMeasurementKind == null)
                        {
                            await SelectMeasurement(d.First(), default);
                        }
                        else
                        {
                            await SelectMeasurement(d.First(x => x.MeasurementKind == SelectedMeasurementKind), default);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
        }

        /// <summary>
        /// Shows the waist how-to dialog only when the selected kind is "waist"; for every other
        /// kind the command completes without doing anything.
        /// </summary>
        async Task MeasurementHelp(CancellationToken arg)
        {
            if (SelectedMeasurementKind == "waist")
            {
                await MobileDialogService.DisplayCustom<HowToMeasureWaistDialogView>(new HowToMeasureWaistDialogViewModel());
                return;
            }
        }

        /// <summary>
        /// InstanceId comes from the navigation parameters.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            InstanceId = parameters.GetValue<String>("InstanceId");

            // A cached dashboard is used when one exists. Only on a null cache result is it
            // fetched, with no cancellation.
            Dashboard = await HealthProgramService.GetCachedCustomerHealthProgramDashboard(InstanceId)
                ?? await HealthProgramService.FetchCustomerHealthProgramDashboard(new()
                {
                    InstanceId = InstanceId
                }, CancellationToken.None);

            MeasurementsDefinition = Dashboard.Dashboard.MeasurementsSnapshot.MeasurementsDefinition;

            await base.InitializeAsync(parameters);
        }

        #region Data Fetching

        /// <summary>
        /// Makes one cache lookup per distinct kind, so definitions for waist, waist and weight
        /// give two lookups. Kinds with nothing cached return null and are dropped, so the list can
        /// be shorter than the number of kinds.
        /// </summary>
        protected async override Task<List<MeasurementsViewModel>> GetFromCache()
        {
            var mes = await MeasurementsDefinition.Measurements
                .Select(x => x.MeasurementKind)
                .Distinct()
                .ToList()
                .SelectToListAsync(HealthProgramService.GetCachedCustomerMeasurements);

            return mes
                .WhereNotNull()
                .Select(x => new MeasurementsViewModel(x))
                .ToList();
        }

        /// <summary>
        /// Same shape as GetFromCache, but each kind is fetched from the service with the command's
        /// token. Null responses are dropped in the same way.
        /// </summary>
        protected async override Task<List<MeasurementsViewModel>> Fetch(CancellationToken arg)
        {
            var mes = await MeasurementsDefinition.Measurements
                .Select(x => x.MeasurementKind)
                .Distinct()
                .ToList()
                .SelectToListAsync(x => HealthProgramService.FetchCustomerMeasurements(x, arg));

            return mes
                .WhereNotNull()
                .Select(x => new MeasurementsViewModel(x))
                .ToList();
        }

        #endregion

        /// <summary>
        /// Sends the tapped measurement as a one-element list under "Measurements". LogMeasurement
        /// sends definitions under "MeasurementDefinitions" instead.
        /// </summary>
        public async Task OnMeasurementTapped(MeasurementDTO measurement, CancellationToken ct)
        {
            await NavigationService.NavigateAsync(
              "AddMeasurementsPage",
                 new NavigationParameters
                 {
                     { "InstanceId", InstanceId },
                     {
                         "Measurements",
                         new List<MeasurementDTO> {  measurement }
                     }
                 },
                 animated: true,
                 useModalNavigation: true);
        }

        /// <summary>
        /// Nothing here is awaited. Data must be non-null, and after the loop only items whose kind
        /// matches the argument have IsSelected true.
        /// </summary>
        public async Task SelectMeasurement(MeasurementsViewModel measurement, CancellationToken ct)
        {
            SelectedMeasurementKind = measurement.MeasurementKind;

            foreach (var dataMeasurement in Data)
            {
                dataMeasurement.IsSelected = dataMeasurement.MeasurementKind == measurement.MeasurementKind;
            }
        }

        public async Task LogMeasurement(CancellationToken ct)
        {
            try
            {
                // With no kind selected, this matches only definitions whose kind is null, usually
                // giving an empty list.
                var definitions = MeasurementsDefinition.Measurements
                    .Where(x => x.MeasurementKind == SelectedMeasurementKind)
                    .ToList();

                await NavigationService.NavigateAsync(
                      "AddMeasurementsPage",
                     new NavigationParameters
                     {
                     { "InstanceId", InstanceId },
                     { "MeasurementDefinitions", definitions }
                     },
                     animated: true,
                     useModalNavigation: true);
            }
            catch (Exception e)
            {
                // Any failure is shown to the user as a toast with the full exception text instead
                // of being rethrown.
                TryShowToast(e.ToString());
            }
        }

        public void OnPoppingTo(INavigationParameters parameters)
        {
            // Execute returns a cold observable, so Subscribe is what actually starts the refetch
            // that picks up measurements added in the modal.
            FetchCommand.Execute().Subscribe();
        }
    }

    /// <summary>
    /// Fields exposed on this record are derived from Response, so assigning a new Response updates
    /// them all through Unpack.
    /// </summary>
    public record MeasurementsViewModel : ReactiveRecord
    {
        GetCustomerMeasurementsResponse _response;
        string _measurementKind;
        string _title;
        bool _isSelected;
        List<MeasurementDTO> _measurements = new List<MeasurementDTO>();

        public GetCustomerMeasurementsResponse Response { get => _response; set => this.RaiseAndSetIfChanged(ref _response, value); }
        public string MeasurementKind { get => _measurementKind; set => this.RaiseAndSetIfChanged(ref _measurementKind, value); }
        public string Title { get => _title; set => this.RaiseAndSetIfChanged(ref _title, value); }
        public bool IsSelected { get => _isSelected; set => this.RaiseAndSetIfChanged(ref _isSelected, value); }

        public List<MeasurementDTO> Measurements { get => _measurements; set => this.RaiseAndSetIfChanged(ref _measurements, value); }

        public MeasurementsViewModel(GetCustomerMeasurementsResponse response)
        {
            // Response is set before the subscription. WhenAnyValue emits the current value on
            // subscribe, so Unpack runs once right away and again on every later change.
            Response = response;

            this.WhenAnyValue(x => x.Response)
                .Subscribe(Unpack);
        }

        void Unpack(GetCustomerMeasurementsResponse response)
        {
            MeasurementKind = response.MeasurementKind;
            // Humanize turns the raw kind into display text, for example "waist" becomes "Waist".
            Title = response.MeasurementKind.Humanize();
            // Sorted by ForDate descending, so the most recent measurement comes first.
            Measurements = response.Measurements.OrderByDescending(x => x.ForDate).ToList();
        }
    }
}
