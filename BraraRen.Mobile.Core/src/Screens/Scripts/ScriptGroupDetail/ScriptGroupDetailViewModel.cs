/*
 * Backs a screen for one prescription group. It receives a ScriptGroupViewModel through
 * navigation, wraps that group's latest script in a PrescriptionWrapper, and derives order state,
 * history and notice flags from it reactively. Edit commands change the group's options: generic
 * preference, reminders, note, supply increment and supply tracking. Each edit sends a full
 * options request built from the current group with one field changed, then refetches the
 * prescription list and swaps in the matching group. Other commands add the script to the current
 * order, open the electronic token lookup, open a medicine summary document, or toggle hidden
 * state through the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CustomerApi.Shared.DTO.Prescriptions;
using FFImageLoading;
using MvvmHelpers;
using BraraRen.DTO.Markers;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Choice;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Newtonsoft.Json;
using NodaTime;
using Plugin.StoreReview;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sentry;
using Serilog;
using ShoppingApi.Shared.DTO.Order;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using File = System.IO.File;
using Path = System.IO.Path;
using SetCustomerPrescriptionGroupOptionsRequestDTO = BraraRen.DTO.Prescription.SetCustomerPrescriptionGroupOptionsRequestDTO;

namespace BraraRen.Mobile.Core.Screens.Scripts.ScriptGroupDetail
{
    /// <summary>
    /// Busy state comes from the IsExecuting streams of several commands, merged in the
    /// constructor, rather than being set by hand in the methods.
    /// </summary>
    public class ScriptGroupDetailViewModel : ViewModelBase, IProvideScriptGroupSupplyTrackingEditor, IIsBusy
    {
        /// <summary>
        /// Starts as an empty list so ScriptHistory is never null before a Script is assigned; the
        /// Script pipeline later replaces it with a copy of the group's events.
        /// </summary>
        private List<PrescriptionEvent> _scriptHistory = new List<PrescriptionEvent>();

        /// <summary>
        /// Every dependency arrives as a Lazy and is resolved only when its wrapping property is
        /// first read, so constructing the view model resolves none of them; the logger and
        /// navigation service go to the base class.
        /// </summary>
        public ScriptGroupDetailViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> scriptGroupViewModelFactory,
            Lazy<IPageDialogService> dialogServiceFactory,
            Lazy<IOrderService> orderService,
            Lazy<IScriptListService> scriptGroupServiceFactory,
            Lazy<Func<INavigationService, PrescriptionWrapper>> latestScriptFactory,
            Lazy<IBrowser> browserFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<MobileHttpClient> mobileHttpClientFactory,
            Lazy<IFileSystem> fileSystemFactory,
            Lazy<ILauncher> launcherFactory
        ) : base(loggerFactory, navigationServiceFactory)
        {
            _scriptGroupViewModelFactory = scriptGroupViewModelFactory;
            _dialogServiceFactory = dialogServiceFactory;
            _orderService = orderService;
            _scriptGroupServiceFactory = scriptGroupServiceFactory;
            _latestScriptFactory = latestScriptFactory;
            _browserFactory = browserFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _mobileHttpClientFactory = mobileHttpClientFactory;
            _fileSystemFactory = fileSystemFactory;
            _launcherFactory = launcherFactory;

            // The commands are created before the reactive pipelines below because the busy
            // binding reads their IsExecuting streams, and reading IsExecuting on an unassigned
            // command would throw.
            SetPrescriptionGroupOptionsCallCommand =
                this.CreateCommand<SetCustomerPrescriptionGroupOptionsRequestDTO>(SetNewScriptOptions);

            ToggleMedicationGenericPreferenceCommand =
                CreateCommand(ToggleScriptGroupGenericPreference);

            ToggleReminderPreferenceCommand =
                this.CreateCommand<ScriptGroupReminderPreferenceKind>(ToggleReminderPreference);

            SetDaysOfSupplyPerPackCommand = CreateCommand(SetDaysOfSupplyPerPack);
            ViewElectronicPrescriptionDetailsCommand = CreateCommand(ViewElectronicPrescriptionDetails);
            AddToOrderCommand = CreateCommand(AddToOrder);
            UpdateMedicationNoteCommand = CreateCommand(UpdateMedicationNote);
            ShowAdditionalScriptsCommand = CreateCommand(ShowAdditionalScripts);
            ToggleAslScriptHiddenCommand = CreateCommand(ToggleAslScriptHidden);
            OpenCmiSummaryCommand = CreateCommand(OpenCmiSummary);

            // Each non-null Script builds a new PrescriptionWrapper from the factory and fills it
            // in the Do step, before Subscribe publishes it as LatestScript. The wrapper's
            // OnScriptChanged hook ends in OnScriptChanged, which replaces Script, so this
            // pipeline runs again and a fresh wrapper replaces the old one.
            this.WhenAnyValue(x => x.Script)
                .WhereNotNull()
                .Select(x => _latestScriptFactory.Value(NavigationService).Do(w =>
                {
                    w.Prescription = x.LatestScript;
                    w.OnScriptChanged = () => OnScriptChanged().FireAndForgetSafeAsync();

                    // History is copied with ToList, so later changes to the group's Events are
                    // not seen until Script changes again; HasAnyScriptHistory is set right after
                    // so the two stay in step.
                    ScriptHistory = x.ScriptGroup.Events.ToList();
                    HasAnyScriptHistory = ScriptHistory.Any();

                    // Notices show when any one of the three flags is true; for example a chart
                    // based script that is neither a paper script nor hidden still gives true.
                    ShowNotices = x is { IsPaperScriptOnMySl: true } or { IsChartBased: true } or { IsAslHidden: true };
                }))
                .Subscribe(x => LatestScript = x);

            // Recomputes OrderableState whenever any of six values changes, three read through
            // Script and three through LatestScript, so replacing either object re-runs it. Arms
            // are checked top to bottom, so packing wins over chart basing, which wins over
            // archiving. Example: not packed, not chart based, not archived, status NotInOrder,
            // availability "available", no AvailableToOrderAt entries, a non-electronic kind and
            // source "asl" gives NotInOrder; the same with any other source name gives
            // NotOrderable. Processing returns the current OrderableState, leaving it unchanged.
            this
                .WhenAnyValue(
                    x => x.Script.IsArchiveGroup,
                    x => x.LatestScript.Prescription.Availability,
                    x => x.Script.OrderState,
                    x => x.LatestScript.SuppliesRemaining,
                    x => x.LatestScript.IsChartBased,
                    x => x.Script.IsPacked,
                    (disabled, procurableState, groupOrderState, remaining, chartBased, isPacked) =>
                        (groupOrderState, procurableState, disabled, remaining, chartBased, isPacked)
                )
                .Select(x => x switch
                {
                    { isPacked: true } => ScriptInOrderState.ScriptIsPackedForDaa,
                    { chartBased: true } => ScriptInOrderState.NotOrderable,
                    { disabled: true } => ScriptInOrderState.NotOrderable,
                    { groupOrderState: { Status: ItemInOrderStatus.InOrder } } => ScriptInOrderState
                        .InOrder,
                    { groupOrderState: { Status: ItemInOrderStatus.Processing } } => OrderableState,
                    { groupOrderState: { Status: ItemInOrderStatus.NotInOrder }, procurableState: "available" } =>
                        LatestScript.AvailableToOrderAt.Any()
                        || LatestScript.ScriptKind == "electronic"
                        || LatestScript.Prescription.Source.Name == "asl"
                            ? ScriptInOrderState.NotInOrder
                            : ScriptInOrderState.NotOrderable,
                    _ => ScriptInOrderState.NotOrderable,
                })
                .Subscribe(x => OrderableState = x)
                .DisposeWith(Disposables);

            // IsBusy takes whichever value was most recently emitted by any of the merged
            // IsExecuting streams; the note, supply increment, document and navigation commands
            // are not merged and never set it.
            Observable.Merge(
                    SetPrescriptionGroupOptionsCallCommand.IsExecuting,
                    ToggleMedicationGenericPreferenceCommand.IsExecuting,
                    ToggleReminderPreferenceCommand.IsExecuting,
                    SetPrescriptionGroupOptionsCallCommand.IsExecuting,
                    AddToOrderCommand.IsExecuting,
                    ToggleAslScriptHiddenCommand.IsExecuting
                )
                .BindTo(this, x => x.IsBusy);
        }

        /// <summary>
        /// Each Lazy field is read only through the property beside it, which resolves the service
        /// on first access.
        /// </summary>
        private readonly Lazy<IPageDialogService> _dialogServiceFactory;
        protected IPageDialogService DialogService => _dialogServiceFactory.Value;
        private readonly Lazy<IFileSystem> _fileSystemFactory;
        protected IFileSystem FileSystem => _fileSystemFactory.Value;
        private readonly Lazy<ILauncher> _launcherFactory;
        protected ILauncher Launcher => _launcherFactory.Value;
        public IOrderService OrderService => _orderService.Value;
        public IScriptListService ScriptListService => _scriptGroupServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
        public MobileHttpClient MobileHttpClient => _mobileHttpClientFactory.Value;
        protected IBrowser Browser => _browserFactory.Value;

        public ReactiveCommand<Unit, Unit> OpenCmiSummaryCommand { get; set; }

        /// <summary>
        /// Acts only when the latest script has a CMI key; without one the command does nothing.
        /// Both branches start their work without awaiting it and return a completed task at once,
        /// so the command ends before the page or file actually opens.
        /// </summary>
        private Task OpenCmiSummary(CancellationToken arg)
        {
            var cmiKey = LatestScript?.CmiKey;
            if (cmiKey is not null)
            {
                var url = $"https://cdn.pharmacy.example/cmi?cmi_key={cmiKey}";

                // iOS shows the document in an embedded browser, while every other platform
                // downloads it as a PDF and hands it to the system launcher.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Browser.OpenInEmbeddedBrowserAsync(url).SafeFireAndForget();
                }
                else
                {
                    // The cache filename comes from the sanitized key, so the same key always maps
                    // to the same cached file and later opens skip the download.
                    FetchAndOpenPdfAsync(cmiKey.ToSanitizedKey() + ".pdf", url).SafeFireAndForget();
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reuses a file already in the app cache directory when one exists; otherwise it downloads
        /// the bytes, writes them there and then opens the file. A cached file is not downloaded
        /// again by this method, so a changed document under the same key keeps showing the cached
        /// copy.
        /// </summary>
        private async Task FetchAndOpenPdfAsync(string filename, string fileUrl)
        {
            try
            {
                var filePath = Path.Combine(FileSystem.CacheDirectory, filename);

                if (File.Exists(filePath))
                {
                    await OpenFileAsync(filePath).ConfigureAwait(false);

                    return;
                }

                var httpResponse = await MobileHttpClient
                    .GetByteArrayAsync(fileUrl)
                    .ConfigureAwait(false);

                // If the download or the write throws, nothing is opened and the catch below logs
                // the error and alerts the user.
                await File.WriteAllBytesAsync(filePath, httpResponse).ConfigureAwait(false);

                await OpenFileAsync(filePath).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to download and open the CMI document");

                // After the ConfigureAwait(false) awaits above, this catch can run off the UI
                // thread, so the alert is marshalled to the main thread before it is shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DialogService.DisplayAlertAsync("Error",
                        "An error occurred downloading the document, check your network connection and try again.",
                        "OK");
                });
            }
        }

        /// <summary>
        /// Opens the file through the platform launcher as a read only file request; any failure
        /// propagates to the caller's catch.
        /// </summary>
        private async Task OpenFileAsync(string filePath)
        {
            await Launcher.OpenAsync(
                new OpenFileRequest { File = new ReadOnlyFile(filePath) });
        }

        public ReactiveCommand<Unit, Unit> ToggleAslScriptHiddenCommand { get; set; }

        /// <summary>
        /// Delegates to the wrapper's own command and awaits its first result; Take(1) makes the
        /// awaited sequence complete after that value, and IsBusy stays true meanwhile because this
        /// command is in the busy merge.
        /// </summary>
        private async Task ToggleAslScriptHidden(CancellationToken arg)
        {
            await
                LatestScript
                    .ToggleAslHiddenCommand
                    .Execute()
                    .Take(1);
        }

        public ReactiveCommand<Unit, Unit> ShowAdditionalScriptsCommand { get; set; }

        /// <summary>
        /// Passes the whole ScriptGroupViewModel under the "Script" key, the same key
        /// InitializeAsync reads for this page.
        /// </summary>
        private Task ShowAdditionalScripts(CancellationToken arg)
        {
            return NavigationService.NavigateAsync(
                "ScriptGroupAdditionalScriptsPage",
                ("Script", Script)
            );
        }

        private readonly Lazy<Func<AppPrescriptionGroupDTO, ScriptGroupViewModel>> _scriptGroupViewModelFactory;
        private readonly Lazy<IOrderService> _orderService;
        private readonly Lazy<IScriptListService> _scriptGroupServiceFactory;
        private readonly Lazy<Func<INavigationService, PrescriptionWrapper>> _latestScriptFactory;

        /// <summary>
        /// Wraps SetNewScriptOptions so the supply tracking flow can run an options save as a
        /// command that is counted in the busy binding.
        /// </summary>
        private readonly ReactiveCommand<SetCustomerPrescriptionGroupOptionsRequestDTO, Unit>
            SetPrescriptionGroupOptionsCallCommand;

        private readonly Lazy<IBrowser> _browserFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        private readonly Lazy<MobileHttpClient> _mobileHttpClientFactory;
        private bool _isBusy;


        /// <summary>
        /// Setting Script drives the constructor pipeline that builds LatestScript, history and
        /// notices, and supplies three of the six inputs to OrderableState.
        /// </summary>
        public ScriptGroupViewModel Script
        {
            get => _script;
            set => RaiseAndSetIfChanged(ref _script, value);
        }

        private ScriptGroupViewModel _script;

        public PrescriptionWrapper LatestScript
        {
            get => _latestScript;
            set => RaiseAndSetIfChanged(ref _latestScript, value);
        }

        private PrescriptionWrapper _latestScript;

        public List<PrescriptionEvent> ScriptHistory
        {
            get => _scriptHistory;
            set => RaiseAndSetIfChanged(ref _scriptHistory, value);
        }

        public bool HasAnyScriptHistory
        {
            get => _hasAnyScriptHistory;
            set => RaiseAndSetIfChanged(ref _hasAnyScriptHistory, value);
        }

        private bool _hasAnyScriptHistory;

        public bool IsBusy
        {
            get => _isBusy;
            set => RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public bool ShowSupplyTrackingEditor
        {
            get => _showSupplyTrackingEditor;
            set => RaiseAndSetIfChanged(ref _showSupplyTrackingEditor, value);
        }

        private bool _showSupplyTrackingEditor;

        /// <summary>
        /// Set by the constructor pipeline's subscription; AddToOrder branches on it to decide
        /// between explaining and changing the order.
        /// </summary>
        ScriptInOrderState _orderableState;

        public ScriptInOrderState OrderableState
        {
            get => _orderableState;
            set => RaiseAndSetIfChanged(ref _orderableState, value);
        }

        public bool ShowNotices
        {
            get => _showNotices;
            set => RaiseAndSetIfChanged(ref _showNotices, value);
        }

        private bool _showNotices;

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => RaiseAndSetIfChanged(ref _isReadOnly, value);
        }

        private bool _isReadOnly;

        /// <summary>
        /// The base initialisation runs first; assigning Script from the "Script" parameter then
        /// starts the pipelines built in the constructor.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            Script = parameters.GetValue<ScriptGroupViewModel>("Script");
            IsReadOnly = parameters.GetValue<bool>("IsReadOnly");
        }

        /// <summary>
        /// A "Store" parameter arriving on navigation changes the order service's store. The call
        /// is not awaited, so navigation carries on while it runs, and its errors are handled
        /// inside SetStoreTo rather than thrown here.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters is { } && parameters.ContainsKey("Store"))
            {
                SetStoreTo(parameters.GetValue<StoreStubDTO>("Store"));
            }
        }

        /// <summary>
        /// Failures are sent to Sentry and logged but not shown to the user.
        /// </summary>
        private async Task SetStoreTo(IStoreStub store)
        {
            try
            {
                await OrderService.ChangeStore(store);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);

                Logger.Error(ex, "Failed to set store");
            }
        }

        public ReactiveCommand<Unit, Unit> ViewElectronicPrescriptionDetailsCommand { get; set; } = null!;

        /// <summary>
        /// Opens the token lookup page modally with the group's electronic token, tagging the
        /// lookup as coming from the medication list.
        /// </summary>
        private Task ViewElectronicPrescriptionDetails(
            CancellationToken ct
        ) =>
            NavigationService.NavigateAsync("LookupTokenPage", new NavigationParameters
                {
                    { "token", Script.ElectronicPrescriptionToken },
                    { "token-ingestion-method", TokenIngestionMethod.FromMedicationList }
                },
                useModalNavigation: true
            );


        public new ReactiveCommand<Unit, Unit> AddToOrderCommand { get; set; } = null!;

        /// <summary>
        /// Only the default branch changes the order; the listed states each just show an alert
        /// explaining why nothing happens. Any state not listed, such as InOrder or NotInOrder,
        /// reaches the default branch.
        /// </summary>
        private async Task AddToOrder(CancellationToken ct)
        {
            switch (OrderableState)
            {
                case ScriptInOrderState.ScriptIsPackedForDaa:
                    {
                        await DialogService.DisplayAlertAsync(
                            "Not orderable",
                            "This medication is included in your pill organiser and can't be ordered separately.",
                            "Ok");

                        break;
                    }

                case ScriptInOrderState.NotOrderable:
                    {
                        await DialogService.DisplayAlertAsync(
                            "Not orderable",
                            "This medication cannot currently be ordered",
                            "Ok");

                        break;
                    }

                case ScriptInOrderState.OrderPending:
                    {
                        await DialogService.DisplayAlertAsync(
                            "Order pending",
                            "This medication is already in an order you previously submitted",
                            "Ok");

                        break;
                    }

                default:
                    {
                        // Without a current store the user is sent to store selection and this add
                        // is abandoned, so they must tap again after choosing a store.
                        if (OrderService.CurrentStore is not { })
                        {
                            await DialogService.DisplayAlertAsync(
                                "Select Store",
                                "Our pharmacies are independently owned businesses. Please select your local store to start shopping.",
                                "Ok"
                            );

                            await NavigationService.NavigateAsync(
                                "BaseNavigationPage/SelectStorePage",
                                useModalNavigation: true
                            );

                            return;
                        }

                        // When the group is already in the order, the matching order item is found
                        // by its qualified identifier and that item is toggled. Example:
                        // OrderState InOrder with a code matching one CurrentOrder item toggles
                        // that item; if nothing matches, or the status is not InOrder, the latest
                        // script wrapper is toggled instead.
                        if (
                            Script?.OrderState is var os and { Status: ItemInOrderStatus.InOrder }
                            && OrderService.CurrentOrder?.OrderItems?.FirstOrDefault(x =>
                                x.GetQualifiedIdentifier() == os.QualifiedProcurementCode
                            ) is { } orderItem
                        )
                        {
                            await OrderService.ToggleMedicationInOrder(orderItem.AsProcurable());
                        }
                        else
                        {
                            await OrderService.ToggleMedicationInOrder(LatestScript);
                        }

                        break;
                    }
            }
        }

        public ReactiveCommand<Unit, Unit> SetDaysOfSupplyPerPackCommand { get; set; } = null!;

        /// <summary>
        /// Prompts for a new supply increment and saves it only when a valid value comes back. This
        /// method has no catch of its own, so a failure while saving propagates to the command.
        /// </summary>
        private async Task SetDaysOfSupplyPerPack(CancellationToken ct)
        {
            Logger.Information("Set days of supply per pack");

            var currentSupply = Script.ScriptGroup.QuantityPerSupply;

            if (await PromptForNewIncrement(currentSupply) is { } newValue)
            {
                var request = Script.ScriptGroup.ToOptionsRequest() with { QuantityPerSupply = newValue };

                await SetNewScriptOptions(request, ct);
            }
        }

        /// <summary>
        /// Returns null for cancel, non-numeric text or a value outside 1 to 364, so callers treat
        /// all three as no change. Example: entering 28 returns 28, while 0 or 365 return null. The
        /// prompt is prefilled with the current increment, or with 28 when none is set.
        /// </summary>
        private async Task<int?> PromptForNewIncrement(int? currentSupply)
        {
            static bool IsOutOfDateNumberOfDays(int value) => value <= 0 || value >= 365;

            string? result = await DialogService.DisplayPromptAsync(
                "Set supply increment",
                "Enter the number of days supply a new dispense of this medication gives you",
                "OK",
                "Cancel",
                null,
                -1,
                KeyboardType.Numeric,
                (currentSupply ?? 28).ToString("N0")
            );

            if (result is not { } value || !int.TryParse(value, out var newValue) || IsOutOfDateNumberOfDays(newValue))
            {
                return null;
            }

            return newValue;
        }

        /// <summary>
        /// Shows the no-repeats dialog only for an electronic script whose group has zero supplies
        /// remaining; an escript with 2 remaining returns straight away. Dialog failures are logged
        /// and swallowed.
        /// </summary>
        public async Task OpenNoAvailableRepeatsInfoDialog(CancellationToken canceller)
        {
            if (Script is { IsEscript: false } || Script.ScriptGroup.TotalSuppliesRemaining != 0)
            {
                return;
            }

            try
            {
                var vm = new NoAvailableRepeatsViewModel();

                await MobileDialogService.DisplayCustom<NoAvailableRepeatsDialogView>(vm);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Open No Available Repeats Dialog failed");
            }
        }

        /// <summary>
        /// Two-step flow: when supply is already tracked the user first chooses between updating
        /// and stopping, and when it is not the flow goes straight to updating. Any exception is
        /// sent to Sentry, logged and shown as a generic alert.
        /// </summary>
        public async Task DoSupplyTrackingUpdate(CancellationToken canceller)
        {
            Logger.Information("Do supply tracking update");

            try
            {
                // Only a tracked group has a remaining quantity to prefill; otherwise the update
                // prompt falls back to 28.
                int? quantityRemainingNow = Script.IsTrackingSupply
                    ? Script.SupplyTrackingInfo.QuantityRemainingNow()
                    : (int?)null;

                int? currentSupply = Script.SupplyTrackingInfo?.QuantityPerSupply;

                var newSupply = Script.IsTrackingSupply
                    ? (await DialogService.Choose("What do you want to do?",
                        new[]
                        {
                            ("Update supply", SupplyTrackingUpdateKind.UpdateSupply),
                            ("Stop tracking supply", SupplyTrackingUpdateKind.StopTracking),
                        }, x => x.Item1)).Item2
                    : SupplyTrackingUpdateKind.UpdateSupply;

                switch (newSupply)
                {
                    case SupplyTrackingUpdateKind.StopTracking:
                        // Stopping clears both the remaining quantity and its date while keeping
                        // every other option from the current group. It runs through the command
                        // so IsBusy reflects it, and Take(1) lets the await end after the first
                        // result.
                        await SetPrescriptionGroupOptionsCallCommand.Execute(Script.ScriptGroup.ToOptionsRequest()
                            with
                            {
                                QuantityRemaining = null, QuantityRemainingOn = null
                            }).Take(1);
                        break;

                    case SupplyTrackingUpdateKind.UpdateSupply:
                        string? promptResult = await DialogService.DisplayPromptAsync(
                            "Update supply",
                            "Enter the number of days supply you have for this medication",
                            "Next",
                            "Cancel",
                            null,
                            -1,
                            KeyboardType.Numeric,
                            $"{quantityRemainingNow ?? 28}"
                        );

                        // The remaining amount is parsed as a double and then truncated to int, so
                        // an entry of 12.7 is stored as 12. Cancelling either prompt, entering
                        // non-numeric text or giving an invalid increment ends the flow without
                        // saving.
                        if (promptResult is { } quantityRemainingResult &&
                            double.TryParse(quantityRemainingResult, out var quantityRemaining))
                        {
                            var newDaysPacked = await PromptForNewIncrement(currentSupply);

                            if (newDaysPacked is not { } n)
                            {
                                break;
                            }

                            await SetPrescriptionGroupOptionsCallCommand.Execute(Script.ScriptGroup.ToOptionsRequest()
                                with
                                {
                                    // Today's local date is stored with the quantity, marking the
                                    // day from which the entered remaining amount counts.
                                    QuantityRemaining = (int)quantityRemaining,
                                    QuantityPerSupply = n, QuantityRemainingOn = LocalDate.FromDateTime(DateTime.Today)
                                }).Take(1);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);

                Logger.Error(ex, "An error occurred when attempting to update supply");

                await DialogService.DisplayAlertAsync("Error", "Updating supply failed", "Ok");
            }
        }

        public new ReactiveCommand<Unit, Unit> UpdateMedicationNoteCommand { get; set; } = null!;
        public new ReactiveCommand<Unit, Unit> ToggleMedicationGenericPreferenceCommand { get; set; } = null!;
        public ReactiveCommand<ScriptGroupReminderPreferenceKind, Unit> ToggleReminderPreferenceCommand { get; set; }
        public ReactiveCommand<ScriptGroupReminderPreferenceKind, Unit> SetReminderPreferenceValueCommand { get; set; }

        /// <summary>
        /// Flips the flag relative to the view model's Substitutable value, not the request's
        /// CanSubstitute, and then saves the whole options set.
        /// </summary>
        private async Task ToggleScriptGroupGenericPreference(CancellationToken canceller)
        {
            try
            {
                var request = Script.ScriptGroup.ToOptionsRequest() with { CanSubstitute = !Script.Substitutable };

                await SetNewScriptOptions(request, canceller);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);

                await DialogService.DisplayAlertAsync(
                    "Error",
                    "Setting generic preference failed",
                    "OK"
                );

                Logger.Error(ex, "Setting script group generic preference failed");
            }
        }

        /// <summary>
        /// Packed groups refuse the low quantity reminder with an explanation; the other reminder
        /// kinds are still toggled for them.
        /// </summary>
        private async Task ToggleReminderPreference(
            ScriptGroupReminderPreferenceKind preferenceKind,
            CancellationToken canceller = default
        )
        {
            try
            {
                if (Script.IsPacked && preferenceKind == ScriptGroupReminderPreferenceKind.ForLowQuantity)
                {
                    await DialogService.DisplayAlertAsync("Reminder preferences",
                        "The low supply reminder is disabled as this medication is included in your pill organiser.",
                        "OK");
                    return;
                }

                var oldOptions = Script.ScriptGroup.ToOptionsRequest();

                // Each kind flips only its own flag on a copy of the current options. A kind not
                // listed here makes the switch expression throw, which the catch below reports as
                // a failed preference.
                var request = preferenceKind switch
                {
                    ScriptGroupReminderPreferenceKind.ForLowQuantity =>
                        oldOptions with { ReminderForLowQuantity = !oldOptions.ReminderForLowQuantity },
                    ScriptGroupReminderPreferenceKind.ForLowSupplies =>
                        oldOptions with { ReminderForLowSupplies = !oldOptions.ReminderForLowSupplies },
                    ScriptGroupReminderPreferenceKind.ForLowValidity =>
                        oldOptions with { ReminderForLowValidity = !oldOptions.ReminderForLowValidity },
                };

                await SetNewScriptOptions(request, canceller);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);

                await DialogService.DisplayAlertAsync("Error", "Setting reminder preference failed", "OK");

                Logger.Error(ex, "updating the med reminder pref");
            }
        }

        /// <summary>
        /// A null result means the prompt was cancelled and nothing is saved, whereas an empty
        /// string is saved as the note. Input is capped at 256 characters and prefilled with the
        /// existing note.
        /// </summary>
        private async Task UpdateMedicationNote(CancellationToken canceller)
        {
            Logger.Information("Update medication note");

            try
            {
                var result = await DialogService.DisplayPromptAsync(
                    "Set medication note",
                    "Enter a note for this medication",
                    "OK",
                    "Cancel",
                    null,
                    256,
                    KeyboardType.Plain,
                    Script.ScriptGroup.Note ?? ""
                );

                if (result is null)
                {
                    return;
                }

                var request = Script.ScriptGroup.ToOptionsRequest() with
                {
                    Note = result
                };

                await SetNewScriptOptions(request, canceller);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);

                await DialogService.DisplayAlertAsync("Error", "Setting medication note failed", "OK");

                Logger.Error(ex, "Setting medication note failed");
            }
        }

        /// <summary>
        /// Saves the options, then refetches all prescriptions and looks the group up by id among
        /// every patient's non-archived prescriptions. If it is found, the refreshed group replaces
        /// Script.ScriptGroup in place; if not, the page pops itself without waiting. Errors
        /// propagate to the calling method.
        /// </summary>
        private async Task SetNewScriptOptions(SetCustomerPrescriptionGroupOptionsRequestDTO newOptions,
            CancellationToken canceller)
        {
            await ScriptListService.SetCustomerPrescriptionGroupOptions(newOptions, canceller);

            var latestScriptGroup = (await ScriptListService.FetchCustomerPrescriptions(
                    new GetCustomerPrescriptionsRequestDTO(),
                    canceller)
                ).Patients.SelectMany(x => x.Prescriptions)
                .FirstOrDefault(x => x.PrescriptionGroupId == Script.ScriptGroup.PrescriptionGroupId);

            if (latestScriptGroup is null)
            {
                PopCommand.ExecuteAsync().FireAndForgetSafeAsync();
            }
            else
            {
                Script.ScriptGroup = latestScriptGroup;
            }
        }

        /// <summary>
        /// Reached through the wrapper's OnScriptChanged hook. Unlike SetNewScriptOptions, it
        /// searches archived prescriptions for an archive group and builds a whole new
        /// ScriptGroupViewModel, so the Script pipeline creates a new LatestScript wrapper. If the
        /// group is gone, it navigates back and awaits that navigation.
        /// </summary>
        public async Task OnScriptChanged()
        {
            var latestScriptGroup = (await ScriptListService.FetchCustomerPrescriptions(
                    new GetCustomerPrescriptionsRequestDTO(),
                    default))
                .Patients.SelectMany(x => Script.IsArchiveGroup ? x.ArchivedPrescriptions : x.Prescriptions)
                .FirstOrDefault(x => x.PrescriptionGroupId == Script.ScriptGroup.PrescriptionGroupId);

            if (latestScriptGroup is null)
            {
                await GoBackCommand.ExecuteAsync();
            }
            else
            {
                Script = _scriptGroupViewModelFactory.Value(latestScriptGroup);
            }
        }
    }
}
