/*
 * Turns one prescription group into display-ready state for a script screen and keeps that group's
 * order status current. Each time ScriptGroup is set, one subscription rebuilds every derived
 * flag, text, badge and repeats indicator in a single batch from the group's Current prescription
 * and its chains. A second subscription collects a procurable stub for every prescription in every
 * chain, fetches each one's order state, then applies live updates from the order provider. It
 * folds them into one OrderState. GetBadge and GetRepeatIndicator read values set earlier in the
 * batch, so the order of steps there matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Prescriptions;
using Humanizer;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Prescription;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Order;
using NodaTime;
using NodaTime.Text;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models
{
    public class ScriptGroupViewModel : ViewModelBase, IScriptIndicatorDetails
    {
        /// <summary>
        /// Wrapped in Lazy so the order provider is resolved only when OrderService is first read.
        /// </summary>
        private readonly Lazy<IOrderProcurableStateProvider> _orderService;
        public IOrderProcurableStateProvider OrderService => _orderService.Value;

        public string ScriptGroupId => ScriptGroup.PrescriptionGroupId;
        public PrescriptionSubject Subject => ScriptGroup.For;
        private AppPrescriptionGroupDTO _scriptGroup;
        /// <summary>
        /// Setting this re-runs both constructor subscriptions, so every view property below is
        /// recomputed from the new group.
        /// </summary>
        public AppPrescriptionGroupDTO ScriptGroup { get => _scriptGroup; set => RaiseAndSetIfChanged(ref _scriptGroup, value); }

        #region View Model Properties
        private ScriptGroupBadge _badge;
        public ScriptGroupBadge Badge { get => _badge; set => RaiseAndSetIfChanged(ref _badge, value); }

        private ScriptGroupRepeatsIndicator _repeatsIndicator;
        public ScriptGroupRepeatsIndicator RepeatsIndicator { get => _repeatsIndicator; set => RaiseAndSetIfChanged(ref _repeatsIndicator, value); }

        private string _displayName;
        public string DisplayName { get => _displayName; set => RaiseAndSetIfChanged(ref _displayName, value); }
        private bool _substitutable;
        public bool Substitutable { get => _substitutable; set => RaiseAndSetIfChanged(ref _substitutable, value); }

        private bool _isTrackingSupply;
        public bool IsTrackingSupply { get => _isTrackingSupply; set => RaiseAndSetIfChanged(ref _isTrackingSupply, value); }
        private SupplyTrackingInfo? _supplyTrackingInfo;
        /// <summary>
        /// Null whenever supply is not tracked; CurrentSupplyRemaining dereferences it once the
        /// group has quantity data.
        /// </summary>
        public SupplyTrackingInfo? SupplyTrackingInfo { get => _supplyTrackingInfo; set => RaiseAndSetIfChanged(ref _supplyTrackingInfo, value); }

        private bool _hasScriptHistory;
        public bool HasScriptHistory { get => _hasScriptHistory; set => RaiseAndSetIfChanged(ref _hasScriptHistory, value); }

        private bool _hasElectronicPrescription;
        public bool HasElectronicPrescription { get => _hasElectronicPrescription; set => RaiseAndSetIfChanged(ref _hasElectronicPrescription, value); }
        private string _electronicPrescriptionToken;
        public string ElectronicPrescriptionToken { get => _electronicPrescriptionToken; set => RaiseAndSetIfChanged(ref _electronicPrescriptionToken, value); }

        private bool _hasAnyActiveReminders;
        public bool HasAnyActiveReminders { get => _hasAnyActiveReminders; set => RaiseAndSetIfChanged(ref _hasAnyActiveReminders, value); }
        private bool _isAsl;
        public bool IsAsl { get => _isAsl; set => RaiseAndSetIfChanged(ref _isAsl, value); }
        private bool _isAslHidden;
        public bool IsAslHidden { get => _isAslHidden; set => RaiseAndSetIfChanged(ref _isAslHidden, value); }
        private bool _isChartBased;
        public bool IsChartBased { get => _isChartBased; set => RaiseAndSetIfChanged(ref _isChartBased, value); }
        private bool _isPaperScript;
        public bool IsPaperScript { get => _isPaperScript; set => RaiseAndSetIfChanged(ref _isPaperScript, value); }
        private bool _isEscript;
        public bool IsEscript { get => _isEscript; set => RaiseAndSetIfChanged(ref _isEscript, value); }
        private bool isPaperScriptOnMySl;
        public bool IsPaperScriptOnMySl { get => isPaperScriptOnMySl; set => RaiseAndSetIfChanged(ref isPaperScriptOnMySl, value); }
        private string _statusDisplay;
        public string StatusDisplay { get => _statusDisplay; set => RaiseAndSetIfChanged(ref _statusDisplay, value); }
        public ReactiveCommand<Unit, Unit> UpdateSupplyTrackingCommand { get; set; }

        private OrderItemState _orderState;
        public OrderItemState OrderState { get => _orderState; set => RaiseAndSetIfChanged(ref _orderState, value); }

        private bool _medicationNoteIsSet;
        public bool MedicationNoteIsSet { get => _medicationNoteIsSet; set => RaiseAndSetIfChanged(ref _medicationNoteIsSet, value); }

        private string _medicationNote;
        public string Note
        {
            // Blank or whitespace notes read back as placeholder text, so Note is never empty for
            // display; MedicationNoteIsSet is the flag that tells whether a real note exists.
            get => string.IsNullOrWhiteSpace(_medicationNote) ? "You can add your script notes here" : _medicationNote;
            set => RaiseAndSetIfChanged(ref _medicationNote, value);
        }

        private string _expiringOnDisplay;
        public string ExpiringOnDisplay { get => _expiringOnDisplay; set => RaiseAndSetIfChanged(ref _expiringOnDisplay, value); }
        
        private string _expiringSoonDisplay;

        public string ExpiringSoonDisplay { get => _expiringSoonDisplay; set => RaiseAndSetIfChanged(ref _expiringSoonDisplay, value); }
        
        private string _scriptTypeDisplay;
        public string ScriptTypeDisplay { get => _scriptTypeDisplay; set => RaiseAndSetIfChanged(ref _scriptTypeDisplay, value); }
        
        private string _scriptKind;
        public string ScriptKind { get => _scriptKind; set => RaiseAndSetIfChanged(ref _scriptKind, value); }
        
        private string _scriptKindIcon;
        public string ScriptKindIcon { get => _scriptKindIcon; set => RaiseAndSetIfChanged(ref _scriptKindIcon, value); }
        
        private bool _reminderIsSet;
        public bool ReminderIsSet { get => _reminderIsSet; set => RaiseAndSetIfChanged(ref _reminderIsSet, value); }
        
        private PrescriptionWrapper _latestScript;
        public PrescriptionWrapper LatestScriptW { get => _latestScript; set => RaiseAndSetIfChanged(ref _latestScript, value); }
        /// <summary>
        /// Read live from ScriptGroup.Current, unlike LatestScriptW, which is only replaced when
        /// the batch below runs.
        /// </summary>
        public Prescription LatestScript => ScriptGroup.Current;
        
        private bool _isArchiveGroup;
        public bool IsArchiveGroup { get => _isArchiveGroup; set => RaiseAndSetIfChanged(ref _isArchiveGroup, value); }
        
        private bool _neverOrderable;
        public bool NeverOrderable { get => _neverOrderable; set => RaiseAndSetIfChanged(ref _neverOrderable, value); }
        private bool _canShowQRCode;
        public bool CanShowQRCode { get => _canShowQRCode; set => RaiseAndSetIfChanged(ref _canShowQRCode, value); }
        
        private string _qrCode;
        public string QRCode { get => _qrCode; set => RaiseAndSetIfChanged(ref _qrCode, value); }
        
        private bool _hasAdditionalPrescriptions;
        public bool HasAdditionalPrescriptions { get => _hasAdditionalPrescriptions; set => RaiseAndSetIfChanged(ref _hasAdditionalPrescriptions, value); }
        
        public bool _isPacked;
        public bool IsPacked { get => _isPacked; set => RaiseAndSetIfChanged(ref _isPacked, value); }

        private string _reminderDescription;
        public string ReminderDescription { get => _reminderDescription; set => RaiseAndSetIfChanged(ref _reminderDescription, value); }
        #endregion

        public ScriptGroupViewModel(
            AppPrescriptionGroupDTO scriptGroup,
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IOrderProcurableStateProvider> orderService,
            Func<INavigationService, PrescriptionWrapper> prescriptionWrapperFactory) : base(loggerFactory, navigationServiceFactory)
        {
            _orderService = orderService;
            // Assigned before subscribing; WhenAnyValue emits the current value on subscribe, so
            // both subscriptions run at once for this group.
            ScriptGroup = scriptGroup;
            this.WhenAnyValue(x => x.ScriptGroup).Subscribe(x =>
            {
                // Holds change notifications until the block ends, so bindings see one consistent
                // update rather than a burst of partial ones.
                using (DelayChangeNotifications())
                {
                    var wrapper = prescriptionWrapperFactory(NavigationService);
                    wrapper.Prescription = x.Current;
                    LatestScriptW = wrapper;
                    DisplayName = x.Description ?? x.Current.Description;
                    IsArchiveGroup = x.IsArchiveGroup;
                    Substitutable = x.CanSubstitute;
                    // Tracking needs both the remaining quantity and the date it was measured, and
                    // is never on for archive groups; this guard is what makes the non-null
                    // assertions just below hold.
                    IsTrackingSupply = !IsArchiveGroup && x.QuantityRemaining is not null && x.QuantityRemainingOn is not null;
                    SupplyTrackingInfo = IsTrackingSupply ? new SupplyTrackingInfo()
                    {
                        QuantityRemainingOn = x.QuantityRemainingOn!.Value,
                        QuantityRemaining = x.QuantityRemaining!.Value,
                        QuantityPerSupply = x.QuantityPerSupply,
                    } : null;
                    // Humanizer turns the raw state into sentence casing, e.g. "active" becomes
                    // "Active".
                    StatusDisplay = ScriptGroup.Current.State.Humanize(LetterCasing.Sentence);
                    HasScriptHistory = x.Chains.Any(y => y.Prescriptions.Any());
                    // Only electronic scripts carry a token, taken from their "pds" identifier;
                    // HasElectronicPrescription below depends on this being set first.
                    ElectronicPrescriptionToken = ScriptGroup.Current.Kind == "electronic" ? ScriptGroup.Current.GetIdentifier("pds") : null;
                    MedicationNoteIsSet = !string.IsNullOrWhiteSpace(x.Note);
                    Note = x.Note;
                    HasElectronicPrescription = ElectronicPrescriptionToken is not null;
                    // A missing reminder counts as no active reminders because null == true is
                    // false.
                    HasAnyActiveReminders = ScriptGroup.Reminder?.ForLowQuantity == true ||
                                            ScriptGroup.Reminder?.ForLowSupplies == true ||
                                            ScriptGroup.Reminder?.ForLowValidity == true;
                    var reminder = x.Reminder;
                    ReminderIsSet = reminder is not null && (reminder.ForLowQuantity || reminder.ForLowSupplies ||
                                                             reminder.ForLowValidity);
                    ReminderDescription = GetReminderDescription(x.Reminder);
                    // Falls back to fixed text when ValidUntil is null; otherwise formats as
                    // day/month/four-digit year.
                    ExpiringOnDisplay = ScriptGroup.Current.ValidUntil is LocalDate d ? d.ToString("dd/MM/yyyy", null) : "Unable to determine";
                    IsAsl = x.Current.Source is AslPrescriptionSource;
                    IsAslHidden = x.Current.GetBoolExtension("is_hidden", false);
                    IsChartBased = x.Current.GetBoolExtension("is_chart_based", false);
                    IsPaperScript = x.Current.Kind == "paper";
                    IsEscript = x.Current.Kind == "electronic";
                    // Depends on IsAsl, IsChartBased and IsPaperScript already being set above;
                    // only ASL scripts that are chart-based or paper are marked never orderable.
                    NeverOrderable = IsAsl && (IsChartBased || IsPaperScript);
                    IsPaperScriptOnMySl = IsPaperScript && IsAsl;
                    // Both helpers read state set earlier in this batch (IsTrackingSupply,
                    // SupplyTrackingInfo, ScriptGroup.Chains), so they must stay after those
                    // assignments.
                    Badge = GetBadge();
                    RepeatsIndicator = GetRepeatIndicator();
                    ExpiringSoonDisplay = x.Current.GetExpiringSoonDisplay();
                    ScriptTypeDisplay = x.Current.GetScriptTypeDisplay();
                    ScriptKind = x.Current.NameForKind();
                    ScriptKindIcon = x.Current.IconForKind();
                    QRCode = x.Current.Kind == "electronic" ? x.Current.GetIdentifier("pds") : null;
                    // A QR code is offered only for an electronic script with a token, in state
                    // "active", and not chart-based.
                    CanShowQRCode = QRCode is not null && x.Current.State == "active" && !IsChartBased;
                    // More than one chain in the group means there are prescriptions beyond the
                    // current one.
                    HasAdditionalPrescriptions = x.Chains.Count() > 1;
                    // Anything other than true, including a missing value, maps to not packed.
                    IsPacked = x.IsPacked == true;
                }
            });

            // Pairs each procurable with its fetched state so results can be matched back to their
            // keys after Task.WhenAll.
            async Task<(IProcurable, OrderItemState)> UpdateOrderStatusForScript(IProcurable x) => (x, await OrderService.GetStateOfProcurable(x));

            // Assigning a new Disposable disposes the previous one, so when ScriptGroup changes
            // the old group's watcher stops before the new one starts.
            var orderStateWatcher = new SerialDisposable().DisposeWith(Disposables); 
            this.WhenAnyValue(x => x.ScriptGroup).WhereNotNull().Subscribe((s) =>
            {
                // Every prescription across all chains contributes a stub; ToHashSet collapses
                // stubs that compare equal.
                var allItems = s.Chains.SelectMany(c => c.Prescriptions).Select(p => p.ToProcurableStub()).ToHashSet();
                // Each entry starts null until its state is fetched; null entries are skipped by
                // the ?. checks when OrderState is chosen. QualifiedIdentifier values must be
                // unique or ToDictionary throws.
                var states = allItems.ToDictionary(x => x.QualifiedIdentifier, _ => (OrderItemState?)null);

                // Merges the one-time initial fetch with the live update stream; each emission
                // from either source recomputes OrderState from the whole dictionary.
                orderStateWatcher.Disposable = Observable.Merge(
                        Observable.StartAsync(async () =>
                        {
                            // All fetches run concurrently; if any one fails, the StartAsync
                            // observable errors and the merged stream ends with it.
                            foreach (var (key, value) in await Task.WhenAll(allItems.Select(UpdateOrderStatusForScript)))
                            {
                                states[key.QualifiedIdentifier] = value;
                            }

                            return Unit.Default;
                        }),

                        OrderService.OrderItemStateUpdates
                            .Where(x => states.ContainsKey(x.QualifiedProcurementCode))
                            .Do(x => states[x.QualifiedProcurementCode] = x)
                            .Select(_ => Unit.Default)
                    )
                    .Subscribe(_ =>
                    {
                        // Picks the highest-priority state: Processing over InOrder over
                        // NotInOrder. Example: {A: NotInOrder, B: InOrder, C: null} gives B's
                        // state. If every entry is still null, or the group has no prescriptions,
                        // a NotInOrder state keyed "script_group." plus the group id is used.
                        OrderState = states.Select(x=> x.Value).FirstOrDefault(x => x?.Status is ItemInOrderStatus.Processing)
                                        ?? states.Select(x=> x.Value).FirstOrDefault(x => x?.Status is ItemInOrderStatus.InOrder)
                                        ?? states.Select(x=> x.Value).FirstOrDefault(x => x?.Status is ItemInOrderStatus.NotInOrder)
                                        ?? new OrderItemState
                                        {
                                            Status = ItemInOrderStatus.NotInOrder,
                                            QualifiedProcurementCode = $"script_group.{s.PrescriptionGroupId}"
                                        };
                    }).DisposeWith(Disposables);
            });
        }

        /// <summary>
        /// Returns fixed text when there is no reminder or none of its three flags is on; otherwise
        /// joins one phrase per set flag, in the order quantity, supplies, validity.
        /// </summary>
        private string GetReminderDescription(PrescriptionGroupReminder? maybeReminder)
        {
            if (maybeReminder is null)
                return "There is no reminder set";

            var reminder = maybeReminder;

            if (!reminder.ForLowValidity && !reminder.ForLowQuantity && !reminder.ForLowSupplies)
                return "There is no reminder set";

            var messages = new List<string>();

            if (reminder.ForLowQuantity)
                messages.Add("When supply is low");
            // ForLowSupplies maps to the repeats phrase; e.g. ForLowQuantity and ForLowSupplies
            // together give "When supply is low, When repeats are low".
            if (reminder.ForLowSupplies)
                messages.Add("When repeats are low");
            if (reminder.ForLowValidity)
                messages.Add("When scripts are expiring soon");

            return string.Join(", ", messages);
        }

        private ScriptGroupBadge? GetBadge()
        {
            // this is never null, so this pattern only binds IsTrackingSupply to tracking and
            // execution continues.
            if (this is not {IsTrackingSupply: var tracking})
                return null;

            if (!tracking)
                return new ScriptGroupBadge("Supply not tracked", ScriptBadgeStyle.Disabled);

            var remaining = CurrentSupplyRemaining();
            // Days of supply left pick the style: 3 or fewer is Negative, 4 or 5 is Warning, over
            // 5 is Positive. Example: 4 days gives Warning.
            var style = remaining switch
            {
                <= 3 => ScriptBadgeStyle.Negative,
                <= 5 => ScriptBadgeStyle.Warning,
                _ => ScriptBadgeStyle.Positive
            };
            
            // The label reads e.g. "7 days supply", using the value from CurrentSupplyRemaining.
            return new ScriptGroupBadge($"{CurrentSupplyRemaining()} days supply", style);
        }

        private ScriptGroupRepeatsIndicator GetRepeatIndicator()
        {
            // Only chains whose current prescription is "available" count; their SuppliesRemaining
            // values are summed, with null counted as 0.
            var total = ScriptGroup.Chains.Where(x => x.Current.Availability == "available")
                                          .Sum(y=> y.Current?.SuppliesRemaining ?? 0);
            // Example: available chains with 2 and 1 repeats sum to 3, giving Positive; a sum of
            // exactly 1 gives Warning; 0 or less gives Information.
            var badge = total switch
            {
                <= 0 => ScriptBadgeStyle.Information,
                1 => ScriptBadgeStyle.Warning,
                _ => ScriptBadgeStyle.Positive
            };
            // The third argument tells the indicator whether the group spans more than one chain.
            return new ScriptGroupRepeatsIndicator(total, badge, ScriptGroup.Chains.Count > 1);
        }

        /// <summary>
        /// Returns 0 when either quantity field is missing. Otherwise it delegates to
        /// SupplyTrackingInfo, whose non-null assertion relies on the ScriptGroup batch having
        /// built it, which happens when both fields are present and the group is not an archive
        /// group.
        /// </summary>
        public int CurrentSupplyRemaining()
        {
            if (ScriptGroup.QuantityRemaining is null || ScriptGroup.QuantityRemainingOn is null)
                return 0;
            return SupplyTrackingInfo!.QuantityRemainingNow();
        }
    }
}
