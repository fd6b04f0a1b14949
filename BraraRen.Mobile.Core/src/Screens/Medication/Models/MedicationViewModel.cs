/*
 * Presents one MedicationDTO for display and ordering. Setting Medication, including once in the
 * constructor, triggers a WhenAnyValue subscription that recomputes the flags, dispensed scripts,
 * reminder preferences, badge and repeats indicator from it. As an IProcurable it is identified as
 * source plus procurement code. The constructor matches that identifier against the order
 * service's OrderItemStateUpdates, merged with an initial state query, to keep OrderState current.
 * AddMedsToMyOrderMedicationViewModel reuses all of this, with an add-to-order view model acting
 * as the state provider.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Medication;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Operation;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.Enum;

#endregion
#nullable enable

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    using BraraRen.Mobile.Core.Services.Order;

    public class MedicationViewModel : ViewModelBase, IProcurable
    {
        /// <summary>
        /// Resolved on the first read of OrderService, which happens in the constructor's
        /// order-state subscription.
        /// </summary>
        private readonly Lazy<IOrderProcurableStateProvider> _orderService;

        // ReSharper disable ConvertToAutoPropertyWithPrivateSetter
        public IOrderProcurableStateProvider OrderService => _orderService.Value;

        /// <summary>
        /// Set by the constructor; the null-forgiving default only satisfies nullable analysis.
        /// </summary>
        public CustomerStubDTO Customer { get; set; } = null!;
        public string CustomerId => Customer.CustomerId;

        private MedicationDTO _medication = null!;

        public MedicationDTO Medication
        {
            get => _medication;
            set => this.RaiseAndSetIfChanged(ref _medication!, value);
        }

        private MedicationBadge? _badge;

        public MedicationBadge? Badge
        {
            get => _badge;
            set => this.RaiseAndSetIfChanged(ref _badge, value);
        }

        private RepeatsIndicator? _repeatsIndicator;

        public RepeatsIndicator? RepeatsIndicator
        {
            get => _repeatsIndicator;
            set => this.RaiseAndSetIfChanged(ref _repeatsIndicator, value);
        }

        private bool _substitutable;

        public bool Substitutable
        {
            get => _substitutable;
            set => this.RaiseAndSetIfChanged(ref _substitutable, value);
        }

        private bool _isTrackingSupply;

        public bool IsTrackingSupply
        {
            get => _isTrackingSupply;
            set => this.RaiseAndSetIfChanged(ref _isTrackingSupply, value);
        }

        private bool _hasScriptHistory;

        public bool HasScriptHistory
        {
            get => _hasScriptHistory;
            set => this.RaiseAndSetIfChanged(ref _hasScriptHistory, value);
        }

        private bool _hasElectronicPrescription;

        public bool HasElectronicPrescription
        {
            get => _hasElectronicPrescription;
            set => this.RaiseAndSetIfChanged(ref _hasElectronicPrescription, value);
        }

        private string? _electronicPrescriptionToken;

        public string? ElectronicPrescriptionToken
        {
            get => _electronicPrescriptionToken;
            set => this.RaiseAndSetIfChanged(ref _electronicPrescriptionToken, value);
        }

        private bool _hasAnyActiveReminders;

        public bool HasAnyActiveReminders
        {
            get => _hasAnyActiveReminders;
            set => this.RaiseAndSetIfChanged(ref _hasAnyActiveReminders, value);
        }

        private bool _hasAnyDispensedScripts;

        public bool HasAnyDispensedScripts
        {
            get => _hasAnyDispensedScripts;
            set => this.RaiseAndSetIfChanged(ref _hasAnyDispensedScripts, value);
        }

        /// <summary>
        /// Replaced with a fresh list by the Medication subscription, and empty rather than null
        /// when nothing has been supplied.
        /// </summary>
        private List<CustomerMedicationScriptDTO> _dispensedScripts;

        public List<CustomerMedicationScriptDTO> DispensedScripts
        {
            get => _dispensedScripts;
            set => this.RaiseAndSetIfChanged(ref _dispensedScripts, value);
        }

        private OrderItemState? _orderState;

        public OrderItemState? OrderState
        {
            get => _orderState;
            set => this.RaiseAndSetIfChanged(ref _orderState, value);
        }

        /// <summary>
        /// Always uses the plural form, even for one repeat; the singular wording appears only in
        /// GetRepeatIndicator.
        /// </summary>
        public string RepeatsRemainingDisplay => $"{Medication.RepeatsRemaining} rpts left";
        public string DosageInstructions => Medication.Directions;

        /// <summary>
        /// Newest script by PrescribedOn, re-sorted on every read; null when Scripts is null or
        /// empty.
        /// </summary>
        public CustomerMedicationScriptDTO? LatestScript => Medication.Scripts?
            .OrderByDescending(x => x.PrescribedOn).FirstOrDefault();
        public string? PrescribedFor => LatestScript?.PrescribedTo;
        /// <summary>
        /// Formatted as day/month/year, or an empty string when there is no latest script or it has
        /// no prescribed date.
        /// </summary>
        public string? PrescribedOn => LatestScript?.PrescribedOn is not null ? LatestScript.PrescribedOn.Value.ToString("dd/MM/yyyy") : string.Empty;
        public string? OrderInformation => GetMedicationOrderInformation();
        
        private CustomerMedicationReminderDTO? _reminderPreferences;

        public CustomerMedicationReminderDTO? ReminderPreferences
        {
            get => _reminderPreferences;
            set => this.RaiseAndSetIfChanged(ref _reminderPreferences, value);
        }
        
        private bool _disabled;

        public bool Disabled
        {
            get => _disabled;
            set => this.RaiseAndSetIfChanged(ref _disabled, value);
        }

        private string? _source;
        private string? _sourceIdentifier;

        public string CustomerMedicationId => Medication.CustomerMedicationId;

        /// <summary>
        /// Checks in priority order: a disabled medication wins even if an eScript exists, then
        /// eScript availability, then the named locations joined by commas. For example, locations
        /// A and B give "Available to order at A, B"; anything else gets the fallback message.
        /// </summary>
        private string GetMedicationOrderInformation()
        {
            if (Medication.Disabled) return "This medication is in your history and cannot be reordered";
            if (Medication.HasEscriptAvailable) return "Available to order at any MelveNor Zalretor Pharmacy";
            if (Medication.AvailableToOrderAt.Any())
                return $"Available to order at {string.Join(", ", Medication.AvailableToOrderAt.Select(x => x.Name))}";
            return "This medication cannot currently be reordered";
        }
        
        public MedicationViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, MedicationDTO medication, CustomerStubDTO customer, Lazy<IOrderProcurableStateProvider> orderService)
            : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            Customer = customer;

            // Assigned before the subscription below. WhenAnyValue emits the current value on
            // subscribe, so every derived property is filled during construction and again on each
            // later Medication change.
            Medication = medication;
            
            this.WhenAnyValue(x => x.Medication)
                .Subscribe(x =>
                {
                    Disabled = x.Disabled;
                    Substitutable = x.Substitutable;
                    // True only when Supply is non-null and enabled.
                    IsTrackingSupply = x.Supply is { Enabled: true };
                    HasScriptHistory = x.Scripts?.Any() ?? false;
                    // Relies on HasScriptHistory having been set on the previous line; a script
                    // counts as dispensed once SuppliedOn is set.
                    HasAnyDispensedScripts = HasScriptHistory && (x.Scripts?.Any(g => g.SuppliedOn != null)) == true;
                    DispensedScripts = HasAnyDispensedScripts ? x.Scripts.Where(p=>p.SuppliedOn!=null).ToList() : new List<CustomerMedicationScriptDTO>();
                    // The token is taken from ProcurementCode only when an eScript is available,
                    // and is null otherwise.
                    ElectronicPrescriptionToken = x.HasEscriptAvailable ? x.ProcurementCode : null;
                    HasElectronicPrescription = x.HasEscriptAvailable || ElectronicPrescriptionToken != null;
                    
                    // Falls back to a fresh default instance when the medication has no reminder,
                    // then wraps the result in a MedicationReminderPreferencesDTO.
                    ReminderPreferences = new MedicationReminderPreferencesDTO(Medication.Reminder ?? DefaultReminderPreferences);
                    
                    // GetBadge and GetRepeatIndicator read the Medication property, which already
                    // holds x at this point.
                    Badge = GetBadge();
                    RepeatsIndicator = GetRepeatIndicator();
                    
                    // Must run after ReminderPreferences and IsTrackingSupply are assigned above.
                    // A disabled medication never has active reminders, and the supply renewal
                    // reminder counts only while supply is tracked.
                    HasAnyActiveReminders = !Disabled && (ReminderPreferences?.CalendarReminder == true || ReminderPreferences?.PeriodicReminder == true || (IsTrackingSupply && ReminderPreferences?.SupplyRenewalReminder == true));
                });


            // The Where lambda recomputes QualifiedIdentifier for each update, so matching follows
            // Medication changes. Both sources feed OrderState until Disposables is disposed.
            OrderService
                .OrderItemStateUpdates
                .Where(x => x.QualifiedProcurementCode == ((IProcurable)this).QualifiedIdentifier)
                .Merge(Observable.StartAsync(() => OrderService.GetStateOfProcurable(this)))
                .Subscribe((state) => { OrderState = state; }).DisposeWith(Disposables);


        }


        /// <summary>
        /// Each read builds a new instance, so no default object is shared between callers.
        /// </summary>
        public CustomerMedicationReminderDTO DefaultReminderPreferences => new()
        {
            CalendarReminderValue = 25,
            PeriodicReminderValue = 25,
        };

        /// <summary>
        /// Arm order matters. An untracked medication with an eScript shows ESCRIPT, other
        /// untracked ones show NOT TRACKED, and tracked ones show their days left. Tracked badges
        /// are styled Warning for 4 or 5 days, Negative for 3 or fewer and Positive above 5, so 4
        /// gives "4 DAYS SUPPLY" as Warning.
        /// </summary>
        private MedicationBadge? GetBadge()
        {
            return Medication switch
            {
                { HasEscriptAvailable: true } and not { Supply: { Enabled: true } } => new("ESCRIPT",
                    MedicationBadgeStyle.Information),
                not { Supply: { Enabled: true } } => new("NOT TRACKED", MedicationBadgeStyle.Disabled),
                { Supply: var supply } => new MedicationBadge($"{supply.CurrentSupplyRemaining()} DAYS SUPPLY",
                    supply.CurrentSupplyRemaining() switch
                    {
                        <= 5 and > 3 => MedicationBadgeStyle.Warning,
                        <= 3 => MedicationBadgeStyle.Negative,
                        _ => MedicationBadgeStyle.Positive
                    })
            };
        }

        /// <summary>
        /// For example, 3 repeats gives "3 rpts left" as Information, 1 gives "1 rpt left" as
        /// Warning, and 0 or fewer gives Negative.
        /// </summary>
        private RepeatsIndicator GetRepeatIndicator()
        {
            string message = Medication.RepeatsRemaining is not 1 ? $"{Medication.RepeatsRemaining} rpts left" : "1 rpt left";
            return new RepeatsIndicator(
                message,
                Medication.RepeatsRemaining switch
                {
                    > 1 => MedicationBadgeStyle.Information,
                    1 => MedicationBadgeStyle.Warning,
                    _ => MedicationBadgeStyle.Negative,
                });
        }

        /// <summary>
        /// Source and Kind both key on eScript availability. With code ABC, an eScript medication's
        /// QualifiedIdentifier is "token_script.ABC" and a paper one's is "paper_script.ABC".
        /// </summary>
        string IProcurable.Source => Medication switch
        {
            { HasEscriptAvailable: true } => "token_script",
            _ => "paper_script"
        };

        string IProcurable.SourceIdentifier => Medication.ProcurementCode;

        /// <summary>
        /// "Source.SourceIdentifier", the form order items are matched by.
        /// </summary>
        public string QualifiedIdentifier => $"{((IProcurable)this).Source}.{((IProcurable)this).SourceIdentifier}";

        OrderItemKind IProcurable.Kind => Medication switch
        {
            { HasEscriptAvailable: true } => OrderItemKind.Script,
            _ => OrderItemKind.PaperScript
        };

        string IProcurable.Name => Medication.BrandName;
    }

    /// <summary>
    /// Uses the AddMedsToMyOrderViewModel it is given as its order state provider, through a Lazy
    /// that simply returns it.
    /// </summary>
    public class AddMedsToMyOrderMedicationViewModel : MedicationViewModel
    {
        public AddMedsToMyOrderMedicationViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory, MedicationDTO medication, CustomerStubDTO customer,
            Screens.Order.AddAllDue.AddMedsToMyOrderViewModel viewModel)
            : base(loggerFactory, navigationServiceFactory, medication, customer,
                new Lazy<IOrderProcurableStateProvider>(() => viewModel))
        {
        }
    }
}
