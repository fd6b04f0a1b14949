/*
 * View model for a screen where the user enters weight and waist values for one health program
 * instance and submits them. InitializeAsync builds one edit model per supported measurement kind,
 * either from program definitions with optional prefilled values or from an existing list of
 * measurements. Every change to a model's IsValid or Value reruns ValidateAll, which keeps
 * CanSubmit up to date. Submit validates again, sends only the models whose rules all passed to
 * the health program service as one request, and calls PopImpl only after that call finishes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Nito.Disposables.Internals;
using NodaTime;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements
{
    public class AddMeasurementsViewModel : ViewModelBase
    {
        /// <summary>
        /// Both services are resolved lazily the first time their wrapping property is read.
        /// </summary>
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;

        /// <summary>
        /// Service provider for presenting dialogs to the user
        /// </summary>
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        /// <summary>
        /// Service provider for health programs
        /// </summary>
        public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;

        public ReactiveCommand<Unit, Unit> SubmitCommand { get; set; }
        public ValidationRule ForDateValidation { get; set; } = new ValidationRule {Description = "Date should not be in the future"};

        #region Bindable properties

        /// <summary>
        /// Sent to the service as ProgramInstanceId when submitting.
        /// </summary>
        private string _instanceId;
        public string InstanceId
        {
            get => _instanceId;
            set => RaiseAndSetIfChanged(ref _instanceId, value);
        }

        /// <summary>
        /// Stamped on every submitted measurement; ValidateAll requires it to be later than the
        /// date five years before today.
        /// </summary>
        private LocalDate _forDate;
        public LocalDate ForDate
        {
            get => _forDate;
            set => RaiseAndSetIfChanged(ref _forDate, value);
        }

        private List<IEditMeasurementModel> _measurements = new ();
        public List<IEditMeasurementModel> Measurements
        {
            get => _measurements;
            set => RaiseAndSetIfChanged(ref _measurements, value);
        }

        /// <summary>
        /// In this class only ValidateAll assigns it, so it reflects the last validation pass.
        /// </summary>
        private bool _canSubmit;
        public bool CanSubmit
        {
            get => _canSubmit;
            set => RaiseAndSetIfChanged(ref _canSubmit, value);
        }

        #endregion

        public AddMeasurementsViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IHealthProgramService> healthProgramServiceFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _healthProgramServiceFactory = healthProgramServiceFactory;

            // No canExecute observable is given, so the command can always run and gating happens
            // inside Submit.
            SubmitCommand = ReactiveCommand.CreateFromTask(Submit);
        }

        private async Task Submit(CancellationToken ct)
        {
            // Revalidating here means a value typed just before tapping submit counts, even if the
            // throttled subscription has not fired yet.
            ValidateAll();

            if (!CanSubmit)
            {
                // The alert is not awaited, so Submit returns at once and the user stays on the
                // screen.
                MobileDialogService.DisplayNativeAlertAsync("Log measurements", "Please provide valid measurements to continue", "Ok")
                    .FireAndForgetSafeAsync();
                return;
            }

            // take valid measurements
            var validMeasurements = Measurements.Where(x => x.Validations.All(y => y.State == ValidationState.Passed))
                .Select(x => new { x.MeasurementKind, x.Value })
                .ToList();

            // Taken once so every measurement in the request carries the same timestamp.
            var now = DateTimeOffset.Now;
            // Kinds other than weight and waist map to null and are dropped by OfType.
            var measurements = validMeasurements.Select(x =>
                x.MeasurementKind switch
                {
                    "weight" => new MeasurementDTO<double>
                    {
                        MeasurementKind = x.MeasurementKind,
                        Value = (double)x.Value,
                        ForDate = ForDate,
                        Source = "app",
                        Timestamp = now
                    },
                    "waist" => new MeasurementDTO<double>
                    {
                        MeasurementKind = x.MeasurementKind,
                        Value = (double)x.Value,
                        ForDate = ForDate,
                        Source = "app",
                        Timestamp = now
                    },
                    _ => null
                }
            ).OfType<MeasurementDTO>().ToList();

            if (measurements.Any(x => x == null))
            {
                // this SHOULD have been caught by validation
                Logger.Warning("Invalid measurement kind found in measurements: {MeasurementKinds}", validMeasurements.Select(x => x.MeasurementKind));

                measurements = measurements.Where(x => x != null).ToList();
            }

            // If this call throws, PopImpl is never reached; the cancellation token comes from the
            // reactive command.
            await HealthProgramService.AddMeasurements(new AddCustomerMeasurementsRequest
            {
                ProgramInstanceId = InstanceId,
                Measurements = measurements
            }, ct);

            await PopImpl();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Definitions take priority: today's date is used and values are prefilled only for
            // kinds found under MeasurementValues. ToDictionary throws if two provided
            // measurements share a kind.
            if (parameters.TryGetValue("MeasurementDefinitions", out List<ProgramMeasurementDefinition> definitions))
            {
                var providedValues = parameters.TryGetValue("MeasurementValues", out List<MeasurementDTO> providedMeasurements)
                    ? providedMeasurements.ToDictionary(x => x.MeasurementKind, x => x.Value)
                    : new Dictionary<string, object>();

                Measurements = definitions.Select(x => x.MeasurementKind switch
                {
                    "weight" => GetWeightMeasurement(providedValues.TryGetValue("weight", out var obj) ? (double)obj : null),
                    "waist" => GetWaistMeasurement(providedValues.TryGetValue("waist", out var obj1) ? (double)obj1 : null),
                    _ => null
                })
                    .WhereNotNull().OfType<IEditMeasurementModel>().ToList();

                ForDate = LocalDate.FromDateTime(DateTime.Today);
            }
            else if (parameters.TryGetValue("Measurements", out List<MeasurementDTO> measurements))
            {
                Measurements = measurements.Select(x => x.MeasurementKind switch
                    {
                        "weight" => GetWeightMeasurement((double)x.Value),
                        "waist" => GetWaistMeasurement((double)x.Value),
                        _ => null
                    })
                    .WhereNotNull().OfType<IEditMeasurementModel>().ToList();

                ForDate = measurements.First().ForDate;
            }

            // If neither parameter is present, Measurements keeps its earlier value and ForDate
            // stays at its default.
            foreach (var measurement in Measurements)
            {
                // Passes a 0.01-second window to ThrottleToUI. Each subscription is tied to
                // Disposables so it ends with the view model.
                measurement.WhenAnyValue(x => x.IsValid, x => x.Value)
                    .ThrottleToUI(_ => TimeSpan.FromSeconds(0.01))
                    .Subscribe(_ =>
                    {
                        ValidateAll();
                    })
                    .DisposeWith(Disposables);
            }
        }

        /// <summary>
        /// Validate is the hard rule and Warn the softer one. For example, 40 passes Validate (10
        /// to 350 inclusive) but fails Warn (at least 50, below 200), and 360 fails both.
        /// </summary>
        private static EditMeasurementModel<double> GetWeightMeasurement(double? value)
        {
            var model = new EditMeasurementModel<double>
            {
                MeasurementKind = "weight",
                MeasurementUnit = "weight".UnitForMeasurementKind(),
                Validate = d => d is not (>= 10 and <= 350)
                    ? new List<ValidationRule>(){ new () { Description = "Please check you're entering your weight in kilograms", State = ValidationState.Failed}}
                    : new List<ValidationRule>(){ new () { Description = "", State = ValidationState.Passed}},
                Warn = d =>
                    d is not (>= 50 and < 200)
                        ? new List<ValidationRule>(){ new () { Description = "Please check you're entering your weight in kilograms", State = ValidationState.Failed}}
                        : new List<ValidationRule>(){ new () { Description = "", State = ValidationState.Passed}},
                Value = value ?? default,
                StringValue = value?.ToString() ?? ""
            };

            return model;
        }

        /// <summary>
        /// Uses the same ranges as weight, but the messages ask for centimetres.
        /// </summary>
        private static EditMeasurementModel<double> GetWaistMeasurement(double? value)
        {
            var model = new EditMeasurementModel<double>
            {
                MeasurementKind = "waist",
                MeasurementUnit = "waist".UnitForMeasurementKind(),
                Validate = d => d is not (>= 10 and <= 350)
                    ? new List<ValidationRule>(){ new () { Description = "Please check you're entering your waist circumference in centimetres", State = ValidationState.Failed}}
                    : new List<ValidationRule>(){ new () { Description = "", State = ValidationState.Passed}},
                Warn = d =>
                    d is not (>= 50 and < 200)
                        ? new List<ValidationRule>(){ new () { Description = "Please check you're entering your waist circumference in centimetres", State = ValidationState.Failed}}
                        : new List<ValidationRule>(){ new () { Description = "", State = ValidationState.Passed}},
                Value = value ?? default,
                StringValue = value?.ToString() ?? ""
            };

            return model;
        }

        private void ValidateAll()
        {
            // Works on a snapshot so the checks enumerate a fixed set even if Measurements is
            // replaced meanwhile.
            var measurementsCopy = Measurements.ToList();

            
            var anyFailed = measurementsCopy.Any(x =>
                x.Validations.Any(y => y.State == ValidationState.Failed));

            var allPassed = measurementsCopy.Any(x => // we need to do "at least one is passed" here since we can't access to the fields individually
                    x.Validations.All(y => y.State == ValidationState.Passed));

            // The comparison is strict, so a date exactly five years ago fails.
            var forDateIsValid = ForDate > LocalDate.FromDateTime(DateTime.Today.AddYears(-5)); // validate for date

            // For example, if one model has all rules passed and another has a failed rule,
            // anyFailed is true and CanSubmit is false. An empty list also gives false, because
            // allPassed needs at least one model.
            CanSubmit = !anyFailed && allPassed && forDateIsValid;
        }
    }
}
