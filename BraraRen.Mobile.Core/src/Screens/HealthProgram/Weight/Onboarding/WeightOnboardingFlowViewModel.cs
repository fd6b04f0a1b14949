/*
 * Drives a step-by-step weight onboarding flow, where each step from Welcome through Done is shown
 * by navigating to a new page with the next Page value and the packed state. The entered
 * invitation id, instance id, weight and waist travel between pages as a WeightOnboardingState in
 * the navigation parameters, both forward through Next and backward through GoBackImpl and
 * OnNavigatedTo. On the PreparingProgram step the program is joined: the invitation is accepted,
 * any measurements are posted, dashboard and content are fetched and notifications are checked,
 * before moving on. On Done, the flow waits, animates out and closes the modal stack, passing the
 * new instance id back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Dialogs.WaistMeasurement;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Nito.Disposables.Internals;
using NodaTime;
using Prism.Navigation;
using ReactiveUI;
using Sentry;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Onboarding;

public class WeightOnboardingFlowViewModel : ViewModelBase
{
    /// <summary>
    /// Step order matters: Next advances by casting the integer value plus one, so members must
    /// stay in flow order.
    /// </summary>
    public enum Page
    {
        Welcome,
        LetsMeasure,
        MeasureWeight,
        MeasureWaist,
        PreparingProgram,
        Done
    }

    private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
    private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
    private readonly Lazy<IPushNotificationService> _pushNotificationServiceFactory;
    private readonly Lazy<IApplicationStateService> _applicationStateServiceFactory;

    public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
    public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;
    public IPushNotificationService PushNotificationService => _pushNotificationServiceFactory.Value;
    public IApplicationStateService ApplicationStateService => _applicationStateServiceFactory.Value;

    private Page _step;
    public Page Step
    {
        get => _step;
        set => RaiseAndSetIfChanged(ref _step, value);
    }

    private string? _invitationId;
    public string? InvitationId
    {
        get => _invitationId;
        set => RaiseAndSetIfChanged(ref _invitationId, value);
    }

    private string? _instanceId;
    public string? InstanceId
    {
        get => _instanceId;
        set => RaiseAndSetIfChanged(ref _instanceId, value);
    }

    private double? _currentWeight;
    public double? CurrentWeight
    {
        get => _currentWeight;
        set => RaiseAndSetIfChanged(ref _currentWeight, value);
    }

    private double? _currentWaist;
    public double? CurrentWaist
    {
        get => _currentWaist;
        set => RaiseAndSetIfChanged(ref _currentWaist, value);
    }

    private bool _displaySkipButton;

    public bool DisplaySkipButton
    {
        get => _displaySkipButton;
        set => RaiseAndSetIfChanged(ref _displaySkipButton, value);
    }

    public ReactiveCommand<Unit, Unit> NextCommand { get; }
    public ReactiveCommand<Unit, Unit> SkipCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowHowToMeasureWaistCommand { get; }

    /// <summary>
    /// Set by the page to play its exit animation; the argument is true when moving forward and
    /// false when leaving the flow.
    /// </summary>
    public Func<bool, Task>? AnimateOut { get; set; }

    public WeightOnboardingFlowViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        Lazy<IHealthProgramService> healthProgramServiceFactory,
        Lazy<IMobileDialogService> mobileDialogServiceFactory,
        Lazy<IPushNotificationService> pushNotificationServiceFactory,
        Lazy<IApplicationStateService> applicationStateServiceFactory)
        : base(loggerFactory, navigationServiceFactory)
    {
        _healthProgramServiceFactory = healthProgramServiceFactory;
        _mobileDialogServiceFactory = mobileDialogServiceFactory;
        _pushNotificationServiceFactory = pushNotificationServiceFactory;
        _applicationStateServiceFactory = applicationStateServiceFactory;

        NextCommand = CreateCommand(Next);
        SkipCommand = CreateCommand(Skip);

        // Shows the skip button only on the two measurement steps; every other step hides it.
        this.WhenAnyValue(x => x.Step)
            .Select(x => x is Page.MeasureWaist or Page.MeasureWeight)
            .Subscribe(x => DisplaySkipButton = x);
        ShowHowToMeasureWaistCommand = CreateCommand(ShowHowToMeasureWaist);
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        InvitationId = parameters.GetValue<string>("InvitationId");
        // A missing Step value yields the enum default, Welcome.
        Step = parameters.GetValue<Page>("Step");

        UnpackState(parameters);

        // Started without awaiting, so InitializeAsync returns while joining runs in the
        // background.
        if (Step == Page.PreparingProgram)
            Complete();

        if (Step == Page.Done)
            Dismiss();
    }

    #region Commands

    public async Task Next(CancellationToken ct)
    {
        // Accepts values from 10 to 350 inclusive. A weight of 5 or 400 shows the alert; a null
        // value matches neither pattern and shows nothing. After the alert closes, the code
        // continues and navigates on.
        if (Step == Page.MeasureWeight && CurrentWeight is < 10 or > 350)
        {
            await MobileDialogService.DisplayNativeAlertAsync(
                "Check weight",
                "Please ensure you're entering your weight in kilograms before proceeding.",
                "OK");
        }

        if (Step == Page.MeasureWaist && CurrentWaist is < 10 or > 350)
        {
            await MobileDialogService.DisplayNativeAlertAsync(
                "Check waist circumference",
                "Please ensure you're entering your waist circumference in centimetres before proceeding.",
                "OK");
        }

        if (AnimateOut is not null)
            await AnimateOut(true);

        // Moves to the next enum value, e.g. MeasureWeight (2) to MeasureWaist (3).
        // PreparingProgram moves to Done on the done page; every other step opens another flow
        // page. The packed state carries the current values across.
        await NavigationService.NavigateAsync(Step is Page.PreparingProgram or Page.Done ? "WeightOnboardingFlowDonePage" : "WeightOnboardingFlowPage", new NavigationParameters
        {
            { "Step", (Page)((int)Step + 1) },
            { "WeightOnboardingState", PackState() }
        }, animated: false);
    }

    private async Task Skip(CancellationToken ct)
    {
        // Clearing the current step's value means the range check in Next is skipped and the
        // measurement is left out of PrepareMeasurements.
        if (Step == Page.MeasureWeight)
            CurrentWeight = null;

        if (Step == Page.MeasureWaist)
            CurrentWaist = null;

        await Next(ct);
    }

    private async Task Complete(CancellationToken ct = default)
    {
        try
        {
            // Accepting the invitation gives the instance id that every later request uses, so it
            // has to come first.
            var acceptInvitation = await HealthProgramService.SetCustomerInvitationResponse(new SetCustomerInvitationResponseRequest
            {
                InvitationId = InvitationId!,
                Response = "active"
            }, ct);

            var measurements = PrepareMeasurements();

            // If both weight and waist were skipped, no measurement request is sent.
            if (measurements.Any())
            {
                await HealthProgramService.AddMeasurements(new AddCustomerMeasurementsRequest
                {
                    ProgramInstanceId = acceptInvitation.InstanceId,
                    Measurements = measurements
                }, ct);
            }

            InstanceId = acceptInvitation.InstanceId;

            await HealthProgramService.FetchCustomerHealthProgramDashboard(new GetCustomerHealthProgramDashboardRequest
            {
                InstanceId = InstanceId
            }, ct);

            await HealthProgramService.FetchUserProgramContent(new GetUserProgramContentRequest
            {
                ProgramInstanceId = InstanceId
            }, ct);

            // This method catches its own exceptions, so notification problems never reach the
            // join-failure handler below.
            await CheckForEnabledNotifications();

            // Holds the preparing screen for two seconds before advancing to Done.
            await Task.Delay(2000);

            await Next(ct);
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
            Logger.Error(ex, "Failed to complete onboarding");

            await MobileDialogService.DisplayNativeAlertAsync(
                "Failed to join program",
                "Something went wrong when trying to join the program, please try again later",
                "OK");

            if (AnimateOut is not null)
                await AnimateOut(false);

            await Task.Delay(50);
            await NavigationService.GoBackAsync(useModalNavigation: true);
        }
    }

    private async Task CheckForEnabledNotifications()
    {
        try
        {
            var notificationsEnabled = ApplicationStateService.AreNotificationsEnabled();
            var deviceToken = PushNotificationService.GetCurrentPushToken();
            // Notifications count as working only when the device allows them and a non-blank push
            // token exists.
            var pushNotificationsAreFunctioning = notificationsEnabled && !string.IsNullOrWhiteSpace(deviceToken);

            // Nothing to do here, both device notifications and push notifications are enabled
            if (pushNotificationsAreFunctioning)
            {
                if (App.IsDevelopmentBuild)
                {
                    TryShowToast("(DEV): Notifications are enabled, will not prompt");
                }

                return;
            }

            // Tries to register once, then reads the device setting again to see whether
            // registration changed it.
            deviceToken = await PushNotificationService.RegisterForPushNotifications(CancellationToken.None);
            notificationsEnabled = ApplicationStateService.AreNotificationsEnabled();

            // Something is wrong, device and push notifications are still disabled
            if (string.IsNullOrWhiteSpace(deviceToken) || !notificationsEnabled)
            {
                await MobileDialogService.DisplayNativeAlertAsync(
                    "Notifications are disabled",
                    "To get the most out of your program, we recommend enabling notifications for the app in your device settings",
                    "OK");
                return;
            }

            if (App.IsDevelopmentBuild)
            {
                TryShowToast("(DEV): Notifications were re-enabled");
            }
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
            Logger.Error(ex, "Failed to enable notifications");

            if (App.IsDevelopmentBuild)
            {
                TryShowToast($"(DEV): Failed to enable notifications: {ex}");
            }
        }
    }

    private async Task Dismiss()
    {
        // Keeps the done screen visible for two seconds before leaving.
        await Task.Delay(2000);

        if (AnimateOut is not null)
            await AnimateOut(false);

        await Task.Delay(50);

        // Passes the instance id set in Complete back to the page that opened the modal flow. It
        // reaches this page through the packed state.
        await NavigationService.GoBackAsync(new NavigationParameters
        {
            { "NavigateToHealthProgramInstanceId", InstanceId }
        }, useModalNavigation: true);
    }

    #endregion

    /// <summary>
    /// Builds up to two measurements that share one timestamp and the local calendar date taken
    /// from it. Weight 82.5 with no waist gives a single weight entry; neither value gives an empty
    /// list.
    /// </summary>
    private List<MeasurementDTO> PrepareMeasurements()
    {
        var currentTime = DateTimeOffset.Now;
        var localDate = LocalDate.FromDateTime(currentTime.DateTime);

        var weight = CurrentWeight.HasValue
            ? new MeasurementDTO<double>
            {
                MeasurementKind = "weight",
                Value = CurrentWeight.Value,
                ForDate = localDate,
                Source = "app",
                Timestamp = currentTime
            }
            : null;

        var waist = CurrentWaist.HasValue
            ? new MeasurementDTO<double>
            {
                MeasurementKind = "waist",
                Value = CurrentWaist.Value,
                ForDate = localDate,
                Source = "app",
                Timestamp = currentTime
            }
            : null;

        return new List<MeasurementDTO?>
            {
                weight,
                waist
            }
            .WhereNotNull()
            .Cast<MeasurementDTO>()
            .ToList();
    }

    private Task ShowHowToMeasureWaist(CancellationToken ct)
    {
        return MobileDialogService.DisplayCustom<HowToMeasureWaistDialogView>(new HowToMeasureWaistDialogViewModel());
    }

    /// <summary>
    /// On a later step, goes back to the previous flow page and hands it the current state, so
    /// values entered here are not lost.
    /// </summary>
    protected override async Task GoBackImpl()
    {
        // Rollback to previous state, with this page being popped out of the nav stack to restart it
        if (Step != Page.Welcome)
        {
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {
                    "WeightOnboardingState", PackState()
                }
            }, animated: false);
        }
        // Nothing to rollback to, leave the page like normal
        else
        {
            await base.GoBackImpl();
        }
    }

    /// <summary>
    /// If we return here from the next page (somewhere that isn't nav stack up) sync our state up
    /// </summary>
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        UnpackState(parameters);
    }

    #region State

    private WeightOnboardingState PackState()
    {
        return new WeightOnboardingState
        {
            InvitationId = InvitationId,
            InstanceId = InstanceId,
            CurrentWeight = CurrentWeight,
            CurrentWaist = CurrentWaist
        };
    }

    private void UnpackState(INavigationParameters parameters)
    {
        // Without a state parameter the current values are left unchanged.
        if (parameters.TryGetValue("WeightOnboardingState", out WeightOnboardingState? state))
        {
            InvitationId = state.InvitationId;
            InstanceId = state.InstanceId;
            CurrentWeight = state.CurrentWeight;
            CurrentWaist = state.CurrentWaist;
        }
    }

    #endregion
}

/// <summary>
/// Snapshot of the flow's values passed between pages in navigation parameters under the key
/// WeightOnboardingState.
/// </summary>
public record WeightOnboardingState
{
    public string? InvitationId { get; init; }
    public string? InstanceId { get; init; }
    public double? CurrentWeight { get; init; }
    public double? CurrentWaist { get; init; }
}
