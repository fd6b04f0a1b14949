/*
 * Wraps one prescription for the scripts screens. Whenever Prescription is assigned, a
 * subscription copies its fields into bindable display properties. A second pipeline combines
 * archive status, order state, supplies remaining and packing into OrderableState. Order state is
 * fetched once for the first non-null prescription, then kept current from the order service's
 * update stream, matched by the qualified identifier built in the explicit IProcurable members.
 * Each command shows a native dialog, calls the script list or order service, and then invokes
 * OnScriptChanged so the owner can refresh; the handlers read Prescription without null checks, so
 * it must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CustomerApi.Shared.DTO.Prescriptions;
using Humanizer;
using Microsoft.Extensions.Configuration;
using BraraRen.DTO.Markers;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using ShoppingApi.Shared.Enum;
using Sentry;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models
{
    /// <summary>
    /// Implements IProcurable so the order service can look up, add and remove this script by the
    /// identifier and kind derived from its prescription at the bottom of the record.
    /// </summary>
    public record PrescriptionWrapper : ReactiveRecord, IScriptIndicatorDetails, IRegisterAsSelf,
        IProcurableWithAvailableToOrderAt, IProcurable
    {
        /// <summary>
        /// Each dependency is a Lazy, so a service is resolved only when one of the accessor
        /// properties below is first read, not when the wrapper is constructed.
        /// </summary>
        private readonly Lazy<ILogger> _logger;
        private readonly Lazy<IScriptListService> _scriptGroupServiceFactory;

        /// <summary>
        /// Accessors that unwrap the Lazy dependencies; the order pipeline and the command handlers
        /// go through these rather than the fields.
        /// </summary>
        public ILogger Logger => _logger.Value;
        public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;
        public IOrderService OrderService => _orderServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        public ISms Sms => _smsFactory.Value;
        public IConfiguration Configuration => _configurationFactory.Value;
        public INavigationService NavigationService => _navigationService;
        private readonly Lazy<IOrderService> _orderServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<ISms> _smsFactory;
        private readonly Lazy<IConfiguration> _configurationFactory;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Source data for every display property; assigning it through the Prescription property
        /// runs the mapping subscription set up in the constructor.
        /// </summary>
        private Prescription _prescription;
        private OrderItemState _orderState;
        private bool _isPacked;
        private string _scriptKind;
        private string _cmiKey;
        private string _scriptKindIcon;
        private string _statusDisplay;
        private string _scriptTypeDisplay;
        private string _orderInformation;
        private string _displayName;
        private string _dosageInstructions;
        private string _prescribedFor;
        private string _prescribedOn;
        private string _expiringOnDisplay;
        private bool _isAsl;
        private bool _isArchiveGroup;
        private string _electronicPrescriptionToken;
        private int _suppliesRemaining;
        private bool _isAslHidden;
        private bool _hasAnyActiveReminders;
        private bool _isChartBased;
        private bool _isPaperScript;
        private bool _isEscript;
        private bool _isPaperScriptOnMySl;
        private string _expiringSoonDisplay;
        private bool _canShowQRCode;
        private string _qrCode;
        private bool _isArchived;
        /// <summary>
        /// Starts as an empty list and is replaced with a one-element list whenever a non-null
        /// prescription is mapped.
        /// </summary>
        private List<string> _availableToOrderAt = new List<string>();
        private ScriptInOrderState _orderableState;

        /// <summary>
        /// RaiseAndSetIfChanged raises a change notification only when the new value differs, so
        /// assigning the same prescription again does not rerun the mapping.
        /// </summary>
        public Prescription Prescription
        {
            get => _prescription;
            set => this.RaiseAndSetIfChanged(ref _prescription, value);
        }

        /// <summary>
        /// Latest order status for this script, written by the order-state subscription and read by
        /// the OrderableState pipeline.
        /// </summary>
        public OrderItemState OrderState
        {
            get => _orderState;
            set => this.RaiseAndSetIfChanged(ref _orderState, value);
        }

        public bool IsPacked
        {
            get => _isPacked;
            set => this.RaiseAndSetIfChanged(ref _isPacked, value);
        }

        public string ScriptKind
        {
            get => _scriptKind;
            set => this.RaiseAndSetIfChanged( ref _scriptKind, value);
        }

        public string CmiKey
        {
            get => _cmiKey;
            set => this.RaiseAndSetIfChanged( ref _cmiKey, value);
        }

        public string ScriptKindIcon
        {
            get => _scriptKindIcon;
            set => this.RaiseAndSetIfChanged(ref _scriptKindIcon, value);
        }

        public string StatusDisplay
        {
            get => _statusDisplay;
            set => this.RaiseAndSetIfChanged(ref _statusDisplay, value);
        }

        public string ScriptTypeDisplay
        {
            get => _scriptTypeDisplay;
            set => this.RaiseAndSetIfChanged( ref _scriptTypeDisplay, value);
        }

        public string OrderInformation
        {
            get => _orderInformation;
            set => this.RaiseAndSetIfChanged(ref _orderInformation, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => this.RaiseAndSetIfChanged( ref _displayName, value);
        }

        public string DosageInstructions
        {
            get => _dosageInstructions;
            set => this.RaiseAndSetIfChanged( ref _dosageInstructions, value);
        }

        public string PrescribedFor
        {
            get => _prescribedFor;
            set => this.RaiseAndSetIfChanged( ref _prescribedFor, value);
        }

        public string PrescribedOn
        {
            get => _prescribedOn;
            set => this.RaiseAndSetIfChanged(ref _prescribedOn, value);
        }

        public string ExpiringOnDisplay
        {
            get => _expiringOnDisplay;
            set => this.RaiseAndSetIfChanged(ref _expiringOnDisplay, value);
        }

        public bool IsAsl
        {
            get => _isAsl;
            set => this.RaiseAndSetIfChanged(ref _isAsl, value);
        }

        public bool IsArchiveGroup
        {
            get => _isArchiveGroup;
            set => this.RaiseAndSetIfChanged(ref _isArchiveGroup, value);
        }

        public string ElectronicPrescriptionToken
        {
            get => _electronicPrescriptionToken;
            set => this.RaiseAndSetIfChanged(ref _electronicPrescriptionToken, value);
        }

        public int SuppliesRemaining
        {
            get => _suppliesRemaining;
            set => this.RaiseAndSetIfChanged( ref _suppliesRemaining, value);
        }

        public bool IsAslHidden
        {
            get => _isAslHidden;
            set => this.RaiseAndSetIfChanged(ref _isAslHidden, value);
        }

        public bool HasAnyActiveReminders
        {
            get => _hasAnyActiveReminders;
            set => this.RaiseAndSetIfChanged(ref _hasAnyActiveReminders, value);
        }

        public bool IsChartBased
        {
            get => _isChartBased;
            set => this.RaiseAndSetIfChanged(ref _isChartBased, value);
        }

        public bool IsPaperScript
        {
            get => _isPaperScript;
            set => this.RaiseAndSetIfChanged(ref _isPaperScript, value);
        }

        public bool IsEscript
        {
            get => _isEscript;
            set => this.RaiseAndSetIfChanged(ref _isEscript, value);
        }

        public bool IsPaperScriptOnMySl
        {
            get => _isPaperScriptOnMySl;
            set => this.RaiseAndSetIfChanged(ref _isPaperScriptOnMySl, value);
        }

        public string ExpiringSoonDisplay
        {
            get => _expiringSoonDisplay;
            set => this.RaiseAndSetIfChanged(ref _expiringSoonDisplay, value);
        }

        public bool CanShowQRCode
        {
            get => _canShowQRCode;
            set => this.RaiseAndSetIfChanged(ref _canShowQRCode, value);
        }

        public string QRCode
        {
            get => _qrCode;
            set => this.RaiseAndSetIfChanged(ref _qrCode, value);
        }

        public bool IsArchived
        {
            get => _isArchived;
            set => this.RaiseAndSetIfChanged(ref _isArchived, value);
        }

        /// <summary>
        /// Either the pharmacy source's customer store id or the single entry "*", depending on the
        /// prescription source type.
        /// </summary>
        public List<string> AvailableToOrderAt
        {
            get => _availableToOrderAt;
            set => this.RaiseAndSetIfChanged( ref _availableToOrderAt, value);
        }

        /// <summary>
        /// Derived by the pipeline at the end of the constructor and read by AddToOrder to decide
        /// whether to show a blocking dialog; the pipeline also reads its own previous value for
        /// the Processing status.
        /// </summary>
        public ScriptInOrderState OrderableState
        {
            get => _orderableState;
            set => this.RaiseAndSetIfChanged(ref _orderableState, value);
        }

        public ReactiveCommand<Unit, Unit> AddToOrderCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ArchiveScriptCommand { get; set; }
        public ReactiveCommand<Unit, Unit> RestoreMedicationCommand { get; set; }
        public ReactiveCommand<Unit, Unit> DeleteScriptCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ShowScriptCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ToggleAslHiddenCommand { get; set; }
        /// <summary>
        /// Callback set by the owner and invoked after a successful archive, restore, delete or
        /// visibility change so the script list can reload.
        /// </summary>
        public Action OnScriptChanged { get; set; }

        /// <summary>
        /// Holds only the OrderableState subscription; the other subscriptions in the constructor
        /// are not added to it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public PrescriptionWrapper(
            Lazy<IScriptListService> scriptGroupServiceFactory,
            Lazy<IOrderService> orderServiceFactory,
            Lazy<ILogger> logger,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<ISms> smsFactory,
            Lazy<IConfiguration> configurationFactory,
            INavigationService navigationService)
        {
            _scriptGroupServiceFactory = scriptGroupServiceFactory;
            _orderServiceFactory = orderServiceFactory;
            _logger = logger;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _smsFactory = smsFactory;
            _configurationFactory = configurationFactory;
            _navigationService = navigationService;

            // CreateFromTask passes each handler a cancellation token, which the handlers forward
            // to the script list service calls.
            AddToOrderCommand = ReactiveCommand.CreateFromTask(AddToOrder);
            ArchiveScriptCommand = ReactiveCommand.CreateFromTask(ArchiveScript);
            RestoreMedicationCommand = ReactiveCommand.CreateFromTask(RestoreMedication);
            DeleteScriptCommand = ReactiveCommand.CreateFromTask(DeleteMedication);
            ShowScriptCommand = ReactiveCommand.CreateFromTask(Show);
            ToggleAslHiddenCommand = ReactiveCommand.CreateFromTask(ToggleAslHidden);

            // Maps every non-null Prescription into the display properties; a null assignment is
            // filtered out and leaves the previous values in place.
            this.WhenAnyValue(x => x.Prescription)
                .WhereNotNull()
                .Subscribe(
                x =>
                {
                    DisplayName = x.Description;
                    IsArchiveGroup = x.IsArchived;
                    // Humanize with sentence casing turns a state string such as "on_hold" into
                    // "On hold".
                    StatusDisplay = x.State.Humanize(LetterCasing.Sentence);
                    // Only electronic prescriptions get a token, taken from the "pbs" identifier;
                    // every other kind sets it to null.
                    ElectronicPrescriptionToken = x.Kind == "electronic" ? x.GetIdentifier("pbs") : null;
                    // A missing ValidUntil shows "Unable to determine"; with a null format
                    // provider the "/" separators come from the current culture.
                    ExpiringOnDisplay = x.ValidUntil?.ToString("dd/MM/yyyy", null) ?? "Unable to determine";
                    IsAsl = x.Source is AslPrescriptionSource;
                    IsAslHidden = x.GetBoolExtension("is_hidden");
                    IsChartBased = x.GetBoolExtension("is_chart_based");
                    IsPaperScript = x.Kind == "paper";
                    IsEscript = x.Kind == "electronic";
                    // Reads IsPaperScript and IsAsl, so it must stay after both are assigned
                    // above.
                    IsPaperScriptOnMySl = IsPaperScript && IsAsl;
                    ExpiringSoonDisplay = x.GetExpiringSoonDisplay();
                    ScriptTypeDisplay = x.GetScriptTypeDisplay();
                    SuppliesRemaining = x.SuppliesRemaining;
                    OrderInformation = x.GetScriptOrderDisplay();
                    DosageInstructions = string.IsNullOrWhiteSpace(x.Instruction) ? null : x.Instruction;
                    PrescribedFor = x.PrescribedToName;
                    PrescribedOn = x.AuthoredOn.ToString("dd/MM/yyyy", null);
                    ScriptKind = x.NameForKind();
                    ScriptKindIcon = x.IconForKind();
                    // Reset to false on every mapping; nothing in this record sets it to true.
                    HasAnyActiveReminders = false;
                    IsArchived = x.IsArchived;
                    // An absent or empty "cmi_key" extension both give null, so bindings only need
                    // a null check.
                    CmiKey = x.Extensions.TryGetValue("cmi_key", out var cmiKey) && !string.IsNullOrEmpty(cmiKey) ? cmiKey : null;
                    
                    // A pharmacy-sourced script is orderable only at its own store; any other
                    // source gets "*".
                    if (x.Source is PharmacyPrescriptionSource pharmacyPrescriptionSource)
                    {
                        AvailableToOrderAt = new List<string>()
                        {
                            pharmacyPrescriptionSource.CustomerStoreId
                        };
                    }
                    else
                    {
                        AvailableToOrderAt = new List<string>()
                        {
                            "*"
                        };
                    }
                    // The "pds" identifier is the QR code value and the same one Show and Share
                    // use for the token.
                    QRCode = x.GetIdentifier("pds");
                    // For example an active electronic script with a "pds" identifier that is not
                    // chart based can show its code; a paper script or one in any other state
                    // cannot.
                    CanShowQRCode = QRCode != null && x.Kind == "electronic" && !IsChartBased && x.State == "active";
                }
            );
            
            // Take(1) means the order-state stream is wired for the first non-null prescription
            // only; later reassignments keep that subscription.
            this.WhenAnyValue(x => x.Prescription)
                .WhereNotNull()
                .Take(1)
                .Subscribe(x =>
                {
                    
                    // Merges an immediate fetch of the current state with the live update stream,
                    // filtered to updates whose QualifiedProcurementCode equals this script's
                    // qualified identifier, so OrderState ends up holding whichever arrived last.
                    Observable
                        .Merge(
                            Observable.StartAsync(() => OrderService.GetStateOfProcurable(this)),
                            OrderService
                                .OrderItemStateUpdates
                                .Where(a => a.QualifiedProcurementCode == ((IProcurable)this).QualifiedIdentifier))
                        .Subscribe(state => OrderState = state);
                });


            // Re-evaluates whenever any of the five inputs changes; the anonymous object just
            // bundles them for the Select below.
            this.WhenAnyValue(x =>
                    x.IsArchived,
                    x=> x.Prescription.Availability,
                    x=> x.OrderState,
                    x=> x.SuppliesRemaining,
                    x=> x.IsPacked,
                    (disabled, procurableState, orderState, remaining, isPacked) => new { orderState, procurableState, disabled, remaining, isPacked}
                )
                .Select(x =>
                {
                    // Priority is packed first, then archived, then order status, so a packed
                    // script reports ScriptIsPackedForDaa even when it is archived or already in
                    // an order.
                    if (x.isPacked)
                    {
                        return ScriptInOrderState.ScriptIsPackedForDaa;
                    }
                    else if (x.disabled)
                    {
                        return ScriptInOrderState.NotOrderable;
                    }
                    else
                    {
                        // A null OrderState or a status not listed below falls through to
                        // NotOrderable.
                        switch (x.orderState?.Status)
                        {
                            case ItemInOrderStatus.InOrder:
                                return ScriptInOrderState.InOrder;
                            case ItemInOrderStatus.Processing:
                                // While processing, the previous OrderableState is returned, so
                                // the displayed state does not change until a final status
                                // arrives.
                                return OrderableState;
                            // NotInOrder counts only when Availability is "available"; for example
                            // NotInOrder with availability "unavailable" goes to default and
                            // yields NotOrderable.
                            case ItemInOrderStatus.NotInOrder when x.procurableState == "available":
                                if (AvailableToOrderAt.Any() || ScriptKind == "electronic" || Prescription.Source.Name == "asl")
                                {
                                    return ScriptInOrderState.NotInOrder;
                                }
                                
                                return ScriptInOrderState.NotOrderable;
                            default:
                                return ScriptInOrderState.NotOrderable;
                        }
                    }
                })
                .Subscribe(x => OrderableState = x)
                .DisposeWith(_disposables);
        }
        
        /// <summary>
        /// Shows a dialog and stops for the three blocking states; for any other state it either
        /// sends the user to pick a store or toggles the script in the order.
        /// </summary>
        private async Task AddToOrder(CancellationToken ct)
        {
            switch (OrderableState)
            {
                case ScriptInOrderState.ScriptIsPackedForDaa:
                    await MobileDialogService.DisplayNativeAlertAsync("Not orderable",
                        "This medication is included in your pill organiser and can't be ordered separately.", "Ok");
                    return;
                case ScriptInOrderState.NotOrderable:
                    await MobileDialogService.DisplayNativeAlertAsync("Not orderable", "This medication cannot currently be ordered",
                        "Ok");
                    return;
                case ScriptInOrderState.OrderPending:
                    await MobileDialogService.DisplayNativeAlertAsync("Order pending",
                        "This medication is already in an order you previously submitted", "Ok");
                    return;
            }

            // Without a selected store the toggle is skipped and the user is sent to store
            // selection instead.
            if (OrderService.CurrentStore == null)
            {
                await MobileDialogService.DisplayNativeAlertAsync("Select Store",
                    "Our pharmacies are independently owned businesses. Please select your local store to start shopping.",
                    "Ok");
                // Navigates modally and animated to the store selection page with no parameters.
                await NavigationService.NavigateAsync("BaseNavigationPage/SelectStorePage", null, true, true);
                return;
            }
            // A toggle: it adds the script when not in the order and removes it when it is.
            await OrderService.ToggleMedicationInOrder(this);
        }


        /// <summary>
        /// Confirms, then asks the script list service to change visibility; any exception,
        /// including an InvalidCastException when the source is not an ASL source, is reported to
        /// Sentry and logged.
        /// </summary>
        public async Task ToggleAslHidden(CancellationToken canceller)
        {
            try
            {
                // The direction is fixed from the current flag before the dialog, so the headline,
                // button text and request all agree.
                var willHide = !IsAslHidden;
                var headline = willHide ? "Hide this script?" : "Unhide this script?";
                var subheading = willHide
                    ? "Hiding a script on your MySL prevents healthcare providers with access to your MySL from seeing it. You will need to retain access to your MySL using braraRen or store a copy of the script elsewhere if you wish to have this hidden item dispensed."
                    : "Unhiding this script on your MySL will permit other healthcare providers with access to your MySL to see it.";
                var ctaText = willHide ? "Hide it" : "Unhide it";
                var result = await MobileDialogService.DisplayNativeAlertAsync(
                    headline,
                    subheading,
                    ctaText, "Cancel");
                if (!result)
                {
                    return;
                }
                // IsVisible is the inverse of willHide, for example hiding sends IsVisible false.
                await ScriptListService.SetCustomerPrescriptionAslVisibility(new BraraRen.DTO.Prescription.SetCustomerPrescriptionAslVisibilityRequestDTO()
                {
                    AslId = ((AslPrescriptionSource)Prescription.Source).AslId,
                    CustomerPrescriptionId = Prescription.PrescriptionId,
                    IsVisible = !willHide
                }, canceller);
                // The local flag is flipped only after the service call succeeds, so a failure
                // leaves IsAslHidden unchanged.
                OnScriptChanged?.Invoke();
                IsAslHidden = !IsAslHidden;
                
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "An error occurred when attempting to toggle asl script visibility");
            }
        }


        /// <summary>
        /// Checks the order first so the confirmation text can warn that the script will also leave
        /// the cart.
        /// </summary>
        public async Task ArchiveScript(CancellationToken canceller)
        {
            try
            {
                // A null state is treated as not in the current order.
                var state = await OrderService.GetStateOfProcurable(this);
                var isInCurrentOrder = state?.Status == ItemInOrderStatus.InOrder;
            
                var result = await MobileDialogService.DisplayNativeAlertAsync(
                    "Remove medication?",
                    "This medication will be removed, and will appear in your Archived list." + 
                    (isInCurrentOrder ? " It will also be removed from your cart." : ""),
                    "Yes", "Not now");
                if (!result)
                {
                    return;
                }

                // Removes the script from the order before archiving, since
                // ToggleMedicationInOrder removes an item that is already in the order.
                if (isInCurrentOrder)
                {
                    await OrderService.ToggleMedicationInOrder(this);
                }
                await ScriptListService.ArchiveCustomerPrescription(new BraraRen.DTO.Prescription.ArchiveCustomerPrescriptionRequestDTO()
                {
                    CustomerPrescriptionId = Prescription.PrescriptionId
                }, canceller);
                OnScriptChanged?.Invoke();
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "An error occurred when attempting to archive script");
            }
        }

        /// <summary>
        /// Unlike archive and delete, a failure here also shows an error dialog in addition to the
        /// Sentry report and log entry.
        /// </summary>
        public async Task RestoreMedication(CancellationToken canceller)
        {
            try
            {
                var result = await MobileDialogService.DisplayNativeAlertAsync(
                    "Restore script?",
                    "This script will be restored, and will appear in your Active Medications list.",
                    "Yes", "Not now");
                if (!result)
                {
                    return;
                }
                await ScriptListService.RestoreCustomerPrescription(new BraraRen.DTO.Prescription.RestoreCustomerPrescriptionRequestDTO
                {
                    CustomerPrescriptionId = Prescription.PrescriptionId
                }, canceller);
                OnScriptChanged?.Invoke();
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);
                Logger.Error(e, "An error occurred when attempting to restore script");
                // Shown from inside the catch block, so an exception from this dialog itself is
                // not caught here.
                await MobileDialogService.DisplayNativeAlertAsync("Error", "Restoring script failed", "Ok");
            }
        }

        /// <summary>
        /// Failures are only logged here, not reported to Sentry and not shown to the user.
        /// </summary>
        public async Task DeleteMedication(CancellationToken canceller)
        {
            Logger.Information("Delete medication");
            try
            {
                // Scripts from an ASL source are refused before any confirmation is asked.
                if (IsAsl)
                {
                    await MobileDialogService.DisplayNativeAlertAsync("Cannot delete script",
                        "A script on your My Script List cannot be deleted from the app.", "Ok");
                    return;
                }
                
                var response = await MobileDialogService.DisplayNativeAlertAsync("Delete script?",
                    "This script will be completely removed from your script list. Are you sure?", "Yes",
                    "Not Now");
                if (!response)
                {
                    return;
                }

                await ScriptListService.RemoveCustomerPrescription(new BraraRen.DTO.Prescription.RemoveCustomerPrescriptionRequestDTO()
                {
                    CustomerPrescriptionId = Prescription.PrescriptionId,
                }, canceller);
                OnScriptChanged?.Invoke();
            }
            catch (Exception e)
            {
                // A cancelled dialog returns normally, so only service or dialog exceptions reach
                // this log entry.
                Logger.Error(e, "An error occurred when attempting to completely remove medication");
            }
        }

        /// <summary>
        /// Does nothing unless the prescription has a "pds" identifier and its state is "active".
        /// </summary>
        private async Task Show(CancellationToken arg)
        {
            var identifierString = Prescription.GetIdentifier("pds");

            if (identifierString == null)
            {
                return;
            }


            if (Prescription.State != "active")
            {
                return;
            }
            
            // Opens the token lookup page modally, passing the identifier as if it had arrived
            // from a deep link.
            await NavigationService.NavigateAsync("LookupTokenPage", useModalNavigation: true, parameters: new NavigationParameters()
            {
                {"token", identifierString},
                {"token-ingestion-method", TokenIngestionMethod.DeepLink}
            });
        }

        /// <summary>
        /// Composes an SMS that shares the script link; returns without composing when the
        /// identifier, active state, two-word patient name or description is missing.
        /// </summary>
        private async Task Share(CancellationToken arg)
        {
            var identifierString = Prescription.GetIdentifier("pds");
            
            if (identifierString == null)
            {
                return;
            }
            
            if (Prescription.State != "active")
            {
                return;
            }


            Logger.Information("Share");

            // The link prefix depends on the App:Environment setting: a value equal to "prod",
            // compared case-insensitively, selects the production prefix, and any other value,
            // including a missing one, selects the other.
            var shareLinkPrefix =
                string.Equals("prod", Configuration["App:Environment"], StringComparison.InvariantCultureIgnoreCase)
                    ? "https://ausscripts.erx.com.au/scripts/"
                    : "https://egw-etp-int-qrcode-web-au-se.azurewebsites.net/scripts/";


            var shareLink = $"{shareLinkPrefix}{identifierString}";

            // Splitting on spaces with RemoveEmptyEntries means a name of fewer than two words
            // stops the share.
            var patientNames = Prescription.PrescribedToName?.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            
            if (patientNames == null || patientNames.Length < 2)
            {
                return;
            }
            
            var drugName = Prescription.Description;

            if (drugName == null || drugName.Length <= 0)
            {
                return; 
            }
            
            // Uses the first letters of the first two name parts, so "First Last" prescribed a
            // drug gives "FL's script for <drug>: <link>".
            var shareMessageBody = patientNames[0][0] + "" + patientNames[1][0] + "'s " +
                                   "script for " + drugName + ": " + shareLink;
            
            await Sms.ComposeAsync(new SmsMessage { Body = shareMessageBody });

        }
        
        /// <summary>
        /// Paper prescriptions are "paper_script"; every other kind, electronic included, is
        /// "token_script".
        /// </summary>
        string IProcurable.Source
            => Prescription.Kind == "paper"
                ? "paper_script"
                : "token_script";

        string IProcurable.SourceIdentifier => Prescription.PrescriptionId;

        /// <summary>
        /// Same paper-or-token split as Source, expressed as the order item kind.
        /// </summary>
        OrderItemKind IProcurable.Kind => Prescription.Kind is "paper" ? OrderItemKind.PaperScript : OrderItemKind.TokenScript;

        /// <summary>
        /// Joins source and prescription id, for example a paper script with id "123" gives
        /// "paper_script.123"; the order-state stream filters updates on this value.
        /// </summary>
        string IProcurable.QualifiedIdentifier
            => ((IProcurable)this).Source + "." + ((IProcurable)this).SourceIdentifier;

        /// <summary>
        /// Uses the mapped DisplayName, so it is null until a prescription has been assigned.
        /// </summary>
        string IProcurable.Name => DisplayName;
    }
}
