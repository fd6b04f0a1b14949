/*
 * Drives a medication detail screen: it holds the selected medication, derives whether it can be
 * ordered, and runs the user's edits to supply tracking, reminders, generic preference, removal
 * and ordering. The medication arrives as a navigation parameter in InitializeAsync, and each edit
 * sends a request to the medication or order service and then replaces the inner medication data
 * with the server's reply. That replacement re-triggers the reactive subscriptions set up in the
 * constructor, so the supply-editor flag and the orderable state follow every change. Server calls
 * for supply and reminders go through private reactive commands, whose running state, together
 * with that of some public commands, drives IsBusy.
 */
using System.Threading;
using System.Threading.Tasks;
using SixLabors.ImageSharp.PixelFormats;
using System.Linq;
using BraraRen.DTO.Medication;
using Humanizer;
using BraraRen.Mobile.Core.Services.Medication;
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Operation;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.QRRender;
using BraraRen.Mobile.Core.Services.QRRender.Models;
using ReactiveUI;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using static BraraRen.Mobile.Core.Services.QRRender.QRRenderService;

namespace BraraRen.Mobile.Core.Screens.Medication
{
    /// <summary>
    /// Screen state is held in properties that raise change notifications, so the constructor's
    /// reactive pipelines and the bound view both see each update.
    /// </summary>
    public class MedicationDetailViewModel : ViewModelBase, IProvideSupplyTrackingEditor, IIsBusy
    {
        /// <summary>
        /// Null until InitializeAsync reads the navigation parameter; every command dereferences it
        /// without a null check.
        /// </summary>
        private MedicationViewModel _medication;
        public MedicationViewModel Medication
        {
            get => _medication;
            set => this.RaiseAndSetIfChanged(ref _medication, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        /// <summary>
        /// Derived in the constructor from whether the medication is disabled; it is not set
        /// anywhere else here.
        /// </summary>
        private bool _showSupplyTrackingEditor;
        public bool ShowSupplyTrackingEditor
        {
            get => _showSupplyTrackingEditor;
            set => this.RaiseAndSetIfChanged(ref _showSupplyTrackingEditor, value);
        }

        /// <summary>
        /// Derived in the constructor from disabled, procurable, order and repeat state; AddToOrder
        /// reads it to decide whether to refuse.
        /// </summary>
        private MedicationDetailInOrderState _orderableState;
        public MedicationDetailInOrderState OrderableState
        {
            get => _orderableState;
            set => this.RaiseAndSetIfChanged(ref _orderableState, value);
        }


        /// <summary>
        /// The services are wrapped in Lazy, so each one is resolved on its first use rather than
        /// when the view model is built.
        /// </summary>
        private readonly Lazy<IPageDialogService> _dialogServiceFactory;

        protected IPageDialogService DialogService => _dialogServiceFactory.Value;

        private readonly Lazy<IMedicationService> _medicationServiceFactory;
        public IMedicationService MedicationService => _medicationServiceFactory.Value;

        private readonly Lazy<IOrderService> _orderService;

        public IOrderService OrderService => _orderService.Value;

        private readonly Lazy<IQRRenderService> _qrRenderService;
        public IQRRenderService QrRenderService => _qrRenderService.Value;
        public ReactiveCommand<Unit, Unit> RemoveMedicationCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ToggleMedicationGenericPreferenceCommand { get; set; }
        public ReactiveCommand<ReminderPreferenceKind, Unit> ToggleReminderPreferenceCommand { get; set; }
        public ReactiveCommand<ReminderPreferenceKind, Unit> SetReminderPreferenceValueCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SetDaysOfSupplyPerPackCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewElectronicPrescriptionDetailsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddToOrderCommand { get; set; }
        /// <summary>
        /// Kept private so that supply and reminder calls run through ReactiveCommand, which
        /// provides the IsExecuting stream that feeds IsBusy.
        /// </summary>
        private readonly ReactiveCommand<SetMedicationSupplyRequestDTO, SetMedicationSupplyResponseDTO> SetMedicationSupplyCallCommand;
        private readonly ReactiveCommand<SetMedicationReminderPreferencesRequestDTO, SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferencesCallCommand;

        private readonly Lazy<Func<MedicationDTO, CustomerStubDTO, MedicationViewModel>> _medicationViewModelFactory;

        /// <summary>
        /// Returns a render function rather than a stream, so the caller decides when to render and
        /// supplies the cancellation token. A null token is rendered as an empty string, black on
        /// white, and the task is unwrapped to the render result's Output stream.
        /// </summary>
        public Func<CancellationToken, Task<Stream>> GetQRRenderStream(string token) =>
            (ct) => QrRenderService.RenderQR<Stream>(new RenderQRRequest<Stream>(
                    token ?? "",
                    new RenderQROptions(8, false, false, new ColourPreferences(Color.Black, Color.White))
                ))
                .ContinueWith(t => t.Result.Output);

        public MedicationDetailViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<Func<MedicationDTO,CustomerStubDTO,MedicationViewModel>> medicationViewModelFactory,
            Lazy<IPageDialogService> dialogServiceFactory, 
            Lazy<IMedicationService> medicationServiceFactory,
            Lazy<IQRRenderService> qrRenderService,
            Lazy<IOrderService> orderService
        ) : base(loggerFactory, navigationServiceFactory)
        {
            // Only stores the factories here; no service is created until a property first reads
            // it.
            _medicationViewModelFactory = medicationViewModelFactory;
            _dialogServiceFactory = dialogServiceFactory;
            _medicationServiceFactory = medicationServiceFactory;
            _qrRenderService = qrRenderService;
            _orderService = orderService;
            
            RemoveMedicationCommand = CreateCommand(RemoveMedication);
            
            // These two wrap the service calls below and are awaited by the supply and reminder
            // methods instead of calling the service directly.
            SetMedicationSupplyCallCommand = ReactiveCommand.CreateFromTask<SetMedicationSupplyRequestDTO, SetMedicationSupplyResponseDTO>(SetMedicationSupplyCall);
            SetMedicationReminderPreferencesCallCommand = ReactiveCommand.CreateFromTask<SetMedicationReminderPreferencesRequestDTO, SetMedicationReminderPreferencesResponseDTO>(SetMedicationReminderPreferencesCall);

            ToggleMedicationGenericPreferenceCommand =
                CreateCommand(ToggleMedicationGenericPreference);

            // Built with ReactiveCommand directly, not CreateCommand, because they take a
            // ReminderPreferenceKind parameter.
            ToggleReminderPreferenceCommand = ReactiveCommand.CreateFromTask<ReminderPreferenceKind>(ToggleReminderPreference);
            SetReminderPreferenceValueCommand = ReactiveCommand.CreateFromTask<ReminderPreferenceKind>(SetReminderPreferenceValue);

            SetDaysOfSupplyPerPackCommand =
                CreateCommand(SetDaysOfSupplyPerPack);

            ViewElectronicPrescriptionDetailsCommand =
                CreateCommand(ViewElectronicPrescriptionDetails);

            AddToOrderCommand = CreateCommand(AddToOrder);

            // The supply editor is shown only when the medication is not disabled. A null view
            // model or null inner medication makes the expression null, which the ?? turns into
            // false and hides the editor.
            this
                .WhenAnyValue(x => x.Medication)
                .Select(x => !x?.Medication?.Disabled ?? false)
                .Subscribe(x => ShowSupplyTrackingEditor = x);

            // The lambda reorders the four watched values into (orderState, procurableState,
            // disabled, remaining), and the switch arms are tried top to bottom. A disabled
            // medication is NotOrderable whatever else holds. Processing keeps the current
            // OrderableState. For example, NotInOrder with procurable state Available and no
            // outlets in AvailableToOrderAt is NotInOrder only when both e-prescription flags are
            // true; otherwise it is NotOrderable. NotInOrder in any other procurable state with 2
            // repeats remaining becomes OrderPending, and with 0 repeats it falls to NotOrderable.
            this
                .WhenAnyValue(
                    x => x.Medication.Disabled,
                    x => x.Medication.Medication.ProcurableState,
                    x => x.Medication.OrderState,
                    x => x.Medication.Medication.RepeatsRemaining,
                    (disabled, procurableState,orderState, remaining) => (orderState, procurableState, disabled,remaining)
                )
                .Select(x => x switch
                {
                    (_, _, true, _) => MedicationDetailInOrderState.NotOrderable,
                    ({ Status: ItemInOrderStatus.InOrder }, _, _, _) =>
                        MedicationDetailInOrderState.InOrder,
                    ({ Status: ItemInOrderStatus.Processing }, _, _, _) =>
                        OrderableState,
                    ({ Status: ItemInOrderStatus.NotInOrder }, ProcurableState.Available, _, _) =>
                        Medication.Medication.AvailableToOrderAt.Any()
                        || (Medication.HasElectronicPrescription && Medication.Medication.HasEscriptAvailable)
                            ? MedicationDetailInOrderState.NotInOrder
                            : MedicationDetailInOrderState.NotOrderable,
                    ({ Status: ItemInOrderStatus.NotInOrder }, _, _, > 0) => MedicationDetailInOrderState.OrderPending,
                    _ => MedicationDetailInOrderState.NotOrderable
                })
                .Subscribe(x => OrderableState = x)
                .DisposeWith(Disposables);

            // Every start or finish of any of these five commands writes its own IsExecuting value
            // into IsBusy, so the last one to report wins. The remove, reminder-value,
            // days-per-pack and prescription commands are not part of this merge.
            SetMedicationSupplyCallCommand
                .IsExecuting
                .Merge(ToggleMedicationGenericPreferenceCommand.IsExecuting)
                .Merge(ToggleReminderPreferenceCommand.IsExecuting)
                .Merge(SetMedicationReminderPreferencesCallCommand.IsExecuting)
                .Merge(AddToOrderCommand.IsExecuting)
                .BindTo(this, x => x.IsBusy);
        }

        /// <summary>
        /// Asks for the number of days one dispense supplies and saves that as the supply
        /// increment. The prompt is prefilled with the current increment, or left empty when there
        /// is no supply data.
        /// </summary>
        async Task SetDaysOfSupplyPerPack(CancellationToken ct)
        {
            var incrementString = await DialogService.DisplayPromptAsync(
                "Set supply increment",
                "Enter the number of days supply a new dispense of this medication gives you",
                "OK",
                "Cancel",
                null,
                -1,
                KeyboardType.Default,
                Medication.Medication.Supply?.Increment.ToString()
            );

            // A null result means the user cancelled the prompt, so nothing is sent.
            if (incrementString == null)
                return;

            // Only whole numbers from 1 to 364 are accepted. For example, "30" is saved, while
            // "365", "0" or "abc" return silently without any message to the user.
            if (!int.TryParse(incrementString, out var value) || value <= 0 || value >= 365)
                return;

            // Only the increment changes; the other supply fields carry over. With no supply data,
            // tracking is enabled and remaining starts at 0 as of now. Awaiting Execute with
            // Take(1) yields the command's first result.
            var res = await SetMedicationSupplyCallCommand
                .Execute(
                    new SetMedicationSupplyRequestDTO
                    {
                        CustomerMedicationId = Medication.CustomerMedicationId,
                        Supply = new()
                        {
                            Enabled = Medication.Medication.Supply?.Enabled ?? true,
                            Increment = value,
                            Remaining = Medication.Medication.Supply?.Remaining ?? 0,
                            RemainingAt = Medication.Medication.Supply?.RemainingAt ?? DateTimeOffset.Now,
                        },
                    }
                )
                .Take(1);

            // Replacing the inner medication with the server's copy refreshes the bindings and
            // re-runs the orderable-state pipeline.
            Medication.Medication = res.Medication;
        }

        /// <summary>
        /// When tracking is already enabled, the user first picks Update, Stop or Cancel from an
        /// action sheet. When tracking is off, the method goes straight to the update prompt
        /// because activity starts as UpdateSupply. It returns Success with the saved medication,
        /// Cancel when nothing was saved, or Failure after logging and showing the exception text.
        /// The medication it returns is not assigned to this view model here.
        /// </summary>
        public async Task<OperationOutcome<MedicationDTO>> DoSupplyTrackingUpdate(MedicationViewModel medication,
            CancellationToken canceller)
        {
            try
            {
                var supplyData = medication.Medication.Supply;

                // UpdateSupply is the default, so an absent or disabled supply skips the action
                // sheet and goes straight to the prompt.
                var activity = SupplyTrackingUpdateKind.UpdateSupply;
                if (supplyData?.Enabled ?? false)
                {
                    await DialogService.DisplayActionSheetAsync("What do you want to do?",
                        ActionSheetButton.CreateButton(
                            "Update supply",
                            () => activity = SupplyTrackingUpdateKind.UpdateSupply
                        ),
                        ActionSheetButton.CreateButton(
                            "Stop tracking supply",
                            () => activity = SupplyTrackingUpdateKind.StopTracking
                        ),
                        ActionSheetButton.CreateCancelButton(
                            "Cancel",
                            () => activity = SupplyTrackingUpdateKind.Cancel
                        )
                    );
                }

                if (activity == SupplyTrackingUpdateKind.StopTracking)
                {
                    // Stopping keeps the existing increment and remaining values and only clears
                    // Enabled. Missing data falls back to an increment of 30, 0 remaining and the
                    // current time.
                    var res = await SetMedicationSupplyCallCommand
                            .Execute(
                                new SetMedicationSupplyRequestDTO
                                {
                                    CustomerMedicationId = Medication.CustomerMedicationId,
                                    Supply = new()
                                    {
                                        Enabled = false,
                                        Increment = supplyData?.Increment ?? 30,
                                        Remaining = supplyData?.Remaining ?? 0,
                                        RemainingAt = supplyData?.RemainingAt ?? DateTimeOffset.Now,
                                    },
                                }
                            )
                            .Take(1);

                    return OperationOutcome.Success(res.Medication);
                }
                else if (activity == SupplyTrackingUpdateKind.UpdateSupply)
                {
                    // The prompt is prefilled with the computed remaining days, or 30 when there
                    // is no supply data.
                    var isd = await DialogService.DisplayPromptAsync(
                        "Update supply",
                        "Enter the number of days supply you have for this medication",
                        "OK",
                        "Cancel",
                        null,
                        -1,
                        KeyboardType.Numeric,
                        $"{(supplyData?.CurrentSupplyRemaining() ?? 30)}"
                    );

                    // A cancelled prompt or unparsable text falls through to the Cancel outcome.
                    if (isd != null
                        &&
                        double.TryParse(isd, out var dvalue))
                    {
                        // Decimal input is rounded to whole days with Math.Round's default to-even
                        // rounding, so "12.6" becomes 13 and "2.5" becomes 2. Tracking is switched
                        // on and RemainingAt is stamped with the current time.
                        var res = await SetMedicationSupplyCallCommand
                                .Execute(
                                    new SetMedicationSupplyRequestDTO
                                    {
                                        CustomerMedicationId = Medication.CustomerMedicationId,
                                        Supply = new()
                                        {
                                            Enabled = true,
                                            Increment = supplyData?.Increment ?? 30,
                                            Remaining = (int)Math.Round(dvalue),
                                            RemainingAt = DateTimeOffset.Now,
                                        },
                                    }
                                )
                                .Take(1);

                        return OperationOutcome.Success(res.Medication);
                    }
                }

                return OperationOutcome.Cancel<MedicationDTO>();
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when attempting to update supply");
                await DialogService.DisplayAlertAsync("oh no", e.ToString(), "heck");
                return OperationOutcome.Failure<MedicationDTO>("something wen wrong", e);
            }
        }

        /// <summary>
        /// Sends the opposite of the current Substitutable flag and calls the service directly, so
        /// it passes the cancellation token. The command's IsExecuting, not a call command, feeds
        /// IsBusy here.
        /// </summary>
        private async Task ToggleMedicationGenericPreference(CancellationToken canceller)
        {
            var res = await MedicationService.SetMedicationGenericPreference(
                new SetMedicationGenericPreferenceRequestDTO
                {
                    PreferGeneric = !Medication.Substitutable,
                    CustomerMedicationId = Medication.CustomerMedicationId
                }, canceller);

            Medication.Medication = res.Medication;
        }

        /// <summary>
        /// Flips one reminder flag on a copy of the current preferences and saves the copy.
        /// Failures, including an unknown kind, are only logged; the user sees no message and the
        /// medication is left as it was.
        /// </summary>
        async Task ToggleReminderPreference(ReminderPreferenceKind preferenceKind,
            CancellationToken canceller = default)

        {
            try
            {
                // The copy constructor plus the with expressions below leave
                // Medication.ReminderPreferences untouched until the server's reply replaces the
                // medication.
                var preferences = new MedicationReminderPreferencesDTO(Medication.ReminderPreferences)
                {
                    CustomerMedicationId = Medication.CustomerMedicationId
                };

                var newPreferences = preferenceKind switch
                {
                    ReminderPreferenceKind.WhenNoRepeatsRemaining => preferences with
                    {
                        ScriptRenewalReminder = !preferences.ScriptRenewalReminder
                    },
                    ReminderPreferenceKind.WhenSupplyIsLow => preferences with
                    {
                        SupplyRenewalReminder = !preferences.SupplyRenewalReminder
                    },
                    ReminderPreferenceKind.OnDayOfMonth => preferences with
                    {
                        CalendarReminder = !preferences.CalendarReminder
                    },
                    ReminderPreferenceKind.OnPeriodicDay => preferences with
                    {
                        PeriodicReminder = !preferences.PeriodicReminder
                    },
                    var _ => throw new ArgumentOutOfRangeException(nameof(preferenceKind), preferenceKind, null)
                };

                var res = await SetMedicationReminderPreferencesCallCommand.Execute(
                        new SetMedicationReminderPreferencesRequestDTO
                        {
                            Preferences = newPreferences,
                            CustomerMedicationId = Medication.CustomerMedicationId
                        })
                    .Take(1);

                Medication.Medication = res.Medication;
            }
            catch (Exception e)
            {
                Logger.Error(e, "updating the med reminder pref");
            }
        }

        /// <summary>
        /// Prompts for a numeric value of the day-of-month or periodic reminder, saves it and turns
        /// that reminder on. Other kinds throw before any prompt is shown, and the catch only logs
        /// the exception.
        /// </summary>
        async Task SetReminderPreferenceValue(ReminderPreferenceKind preferenceKind,
            CancellationToken canceller = default)

        {
            try
            {
                var preferences = new MedicationReminderPreferencesDTO(Medication.ReminderPreferences)
                {
                    CustomerMedicationId = Medication.CustomerMedicationId
                };

                // When no value is set yet, the prompt is prefilled with 25.
                var currentValue = preferenceKind switch
                {
                    ReminderPreferenceKind.OnDayOfMonth =>
                        preferences.CalendarReminderValue ?? 25,
                    ReminderPreferenceKind.OnPeriodicDay =>
                        preferences.PeriodicReminderValue ?? 25,
                    var _ => throw new ArgumentOutOfRangeException(nameof(preferenceKind), preferenceKind, null)
                };

                var prompt =
                    preferenceKind switch
                    {
                        ReminderPreferenceKind.OnDayOfMonth =>
                            "Set the day of the month on which you would like to receive a reminder",
                        ReminderPreferenceKind.OnPeriodicDay =>
                            "Set the frequency at which you would like to receive a reminder",
                        var _ => throw new ArgumentOutOfRangeException(nameof(preferenceKind), preferenceKind, null)
                    };

                var value = await DialogService.DisplayPromptAsync(
                    "Update reminder preference",
                    prompt,
                    "OK",
                    "Cancel",
                    null,
                    -1,
                    KeyboardType.Default,
                    currentValue.ToString()
                );

                // Input must be a positive integer, and for day of month at most 31. For example,
                // "31" is saved and "32" is ignored, while a periodic value of "90" is accepted.
                // Rejected or cancelled input returns without a message.
                if (value != null
                    &&
                    int.TryParse(value, out var dvalue)
                    &&
                    dvalue > 0
                    &&
                    (preferenceKind != ReminderPreferenceKind.OnDayOfMonth || dvalue <= 31))
                {
                    // Setting a value always enables that reminder, even if it was switched off
                    // before.
                    var newPreferences = preferenceKind switch
                    {
                        ReminderPreferenceKind.OnDayOfMonth => preferences with
                            {
                                CalendarReminderValue = dvalue,
                                CalendarReminder = true
                            },
                        ReminderPreferenceKind.OnPeriodicDay => preferences with
                            {
                                PeriodicReminderValue = dvalue,
                                PeriodicReminder = true
                            },
                        var _ => throw new ArgumentOutOfRangeException(nameof(preferenceKind), preferenceKind, null)
                    };


                    var res = await SetMedicationReminderPreferencesCallCommand.Execute(
                            new SetMedicationReminderPreferencesRequestDTO
                            {
                                Preferences = newPreferences,
                                CustomerMedicationId = Medication.CustomerMedicationId
                            })
                        .Take(1);

                    Medication.Medication = res.Medication;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "updating the med reminder pref");
            }
        }

        /// <summary>
        /// The order state is read first so that the confirmation can mention the cart. If the user
        /// confirms, the medication is removed from the current order, finished without removing it
        /// completely, and the page navigates back with a "refresh" parameter. Declining returns
        /// Cancel; any exception is logged and returned as Failure, with no dialog shown.
        /// </summary>
        public async Task<OperationOutcome<Unit>> RemoveMedication(CancellationToken canceller)
        {
            try
            {
                var procurableState = await _orderService.Value.GetStateOfProcurable(Medication);

                // A null state counts as not in the order.
                var isInCurrentOrder = procurableState?.Status == ItemInOrderStatus.InOrder; 
                
                if (!await DialogService.DisplayAlertAsync(
                    "Remove medication?",
                    "This medication will be moved to your history"+(isInCurrentOrder?" and removed from your cart":""),
                    "Yes",
                    "Not now"
                ))
                {
                    return OperationOutcome.Cancel<Unit>();
                }

                if (isInCurrentOrder)
                {
                    // Toggling an item that is in the order takes it out, so this runs only when
                    // isInCurrentOrder is true.
                    await ((IOrderProcurableStateProvider)OrderService).ToggleMedicationInOrder(Medication);
                }
                
                await MedicationService.FinishTakingMedication(new FinishTakingMedicationRequestDTO
                {
                    RemoveCompletely = false,
                    CustomerMedicationId = Medication.CustomerMedicationId
                });

                // The previous page receives a "refresh" key with an empty value.
                await NavigationService.GoBackAsync(
                    (
                        "refresh",
                        ""
                    )
                );

                return OperationOutcome.Success(Unit.Default);
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred when attempting to finish taking medication");
                return OperationOutcome.Failure<Unit>("err", e);
            }
        }

        /// <summary>
        /// These thin wrappers exist so the ReactiveCommands created in the constructor can pass
        /// their cancellation token to the service.
        /// </summary>
        Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferencesCall(
            SetMedicationReminderPreferencesRequestDTO req, CancellationToken canceller) =>
            MedicationService.SetMedicationReminderPreferences(req, canceller);
        
        Task<SetMedicationSupplyResponseDTO> SetMedicationSupplyCall(
            SetMedicationSupplyRequestDTO request, CancellationToken canceller) 
        {
            return MedicationService.SetMedicationSupply(request, canceller);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Assigning the medication fires the constructor's subscriptions, which set
            // ShowSupplyTrackingEditor and OrderableState.
            Medication = parameters.GetValue<MedicationViewModel>("medication");
        }

        /// <summary>
        /// Opens the token lookup page modally with this medication's e-prescription token, tagged
        /// as coming from the medication list.
        /// </summary>
        private Task ViewElectronicPrescriptionDetails(CancellationToken ct)
        {
            return NavigationService.NavigateAsync(
                "LookupTokenPage", 
                new NavigationParameters
                {
                    { "token", Medication.ElectronicPrescriptionToken },
                    { "token-ingestion-method", TokenIngestionMethod.FromMedicationList }
                }, 
                useModalNavigation: true,
                animated: true
            );
        }

        /// <summary>
        /// Refuses with an alert when OrderableState is NotOrderable or OrderPending. Otherwise it
        /// toggles the medication, which adds it when NotInOrder and removes it when already
        /// InOrder. The service then reports the new order state, and the pipeline recomputes
        /// OrderableState.
        /// </summary>
        async Task AddToOrder(CancellationToken ct)
        {
            if (OrderableState == MedicationDetailInOrderState.NotOrderable)
            {
                await DialogService.DisplayAlertAsync(
                    "Not orderable",
                    "This medication cannot currently be ordered",
                    "Ok"
                );
                return;
            }

            if (OrderableState == MedicationDetailInOrderState.OrderPending)
            {
                await DialogService.DisplayAlertAsync(
                    "Order pending",
                    "This medication is already in an order you previously submitted",
                    "Ok"
                );
                return;
            }

            // OrderService is cast to IOrderProcurableStateProvider to reach the toggle; an
            // implementation without that interface would throw InvalidCastException.
            await ((IOrderProcurableStateProvider)OrderService).ToggleMedicationInOrder(Medication);
        }
    }
}
