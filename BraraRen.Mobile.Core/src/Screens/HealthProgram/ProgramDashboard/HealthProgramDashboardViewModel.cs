/*
 * Drives a health program dashboard screen. It supplies the base screen-state class with a cache
 * lookup and a network fetch, both keyed by InstanceId, which is taken from navigation parameters.
 * Each non-null Data value sets the title and the time-travel switch, and it may start a program
 * migration that replaces this page with one for a new instance. The commands open web pages,
 * navigate to the measurement and content pages, leave the program, or run time travel and then
 * refetch. Popping back to this page also refetches.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using System.Text.Json;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Services.HealthProgram;
using ReactiveUI;
using Serilog;
using Prism.Navigation;
using NodaTime;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using System.Reactive.Linq;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard
{
    public class HealthProgramDashboardViewModel
        : ScreenStateViewModel<GetCustomerHealthProgramDashboardResponse>, IEarlyModalPopListener
    {
        /// <summary>
        /// Each service is resolved only when its property below is first read.
        /// </summary>
        private readonly Lazy<Xamarin.Essentials.Interfaces.IBrowser> _browserFactory;
        private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;

        public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
        public Xamarin.Essentials.Interfaces.IBrowser Browser => _browserFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        /// <summary>
        /// Set in InitializeAsync. It is the key for the cache lookup and the fetch, the source
        /// instance for migration, and the parameter passed to each child page.
        /// </summary>
        public string InstanceId { get; set; }

        #region Commands

        public ReactiveCommand<Unit, Unit> ViewCMICommand { get; set; }
        public ReactiveCommand<Unit, Unit> LogMeasurementCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewFaqsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> LeaveProgramCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewProgramContentCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ViewMyMeasurementsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> TimeTravelCommand { get; set; }

        #endregion

        private bool _isFetching;

        public bool IsFetching
        {
            get => _isFetching;
            private set => this.RaiseAndSetIfChanged(ref _isFetching, value);
        }

        /// <summary>
        /// True only when the dashboard's Features list contains "time_travel". It is recomputed on
        /// every Data update.
        /// </summary>
        private bool _canTimeTravel = false;

        public bool CanTimeTravel
        {
            get => _canTimeTravel;
            private set => this.RaiseAndSetIfChanged(ref _canTimeTravel, value);
        }

        /// <summary>
        /// Optional hook awaited with 0 just before a migration starts. When it is null, that step
        /// is skipped.
        /// </summary>
        public Func<int, Task> FadeTo { get; set; }

        public HealthProgramDashboardViewModel(
            Lazy<ILogger> loggerFactory, 
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IHealthProgramService> healthProgramServiceFactory, 
            Lazy<Xamarin.Essentials.Interfaces.IBrowser> browserFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _healthProgramServiceFactory = healthProgramServiceFactory;
            _browserFactory = browserFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            
            // Each method takes the command's CancellationToken. Only some of them pass it on to
            // service calls.
            ViewCMICommand = CreateCommand(ViewCMI);
            LogMeasurementCommand = CreateCommand(LogMeasurement);
            ViewFaqsCommand = CreateCommand(ViewFaqs);
            LeaveProgramCommand = CreateCommand(LeaveProgram);
            ViewProgramContentCommand = CreateCommand(ViewProgramContent);
            ViewMyMeasurementsCommand = CreateCommand(ViewMyMeasurements);
            TimeTravelCommand = CreateCommand(TimeTravel);

            // SynchronizationContext.Current is captured when the object is constructed, so the
            // handler runs on the constructing thread's context. SelectMany awaits the async
            // handler, so a migration started here runs inside the subscription.
            this
                .WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current)
                .SelectMany(async x =>
                {
                    this.Title = x.Dashboard.ProgramMetadata.Title;
                    this.CanTimeTravel = x.Dashboard.Features.Contains("time_travel");
                    
                    // A dashboard carrying this flag means the customer has a new program
                    // invitation that conflicts with this one. Its Data supplies the invitation id
                    // and the drug name used below.
                    var flag = x.Dashboard.Flags
                        .FirstOrDefault(a => a.Identifier == "conflicting_weight_program_invitation");

                    if (flag != null)
                    {
                        await this.PerformProgramMigration(flag);
                    }
                    
                    return Unit.Default;
                })
                .Subscribe();
        }

        /// <summary>
        /// Set once and never cleared. Later Data updates that still carry the flag, such as a
        /// refetch during the migration, return early and so cannot start a second migration on
        /// this instance.
        /// </summary>
        private bool _isMigrating = false;

        private async Task PerformProgramMigration(HealthProgramFlag flag)
        {
            if (this._isMigrating)
            {
                return;
            }

            this._isMigrating = true;
            
            // Both values are read before any dialog is shown.
            var conflictingProgramInvitation = flag.Data["new_invitation_id"];
            var newDrugName = flag.Data["new_drug_name"];

            // Has only one button and is awaited, so the migration always proceeds once the user
            // dismisses the alert. There is no decline path.
            await this.MobileDialogService.DisplayNativeAlertAsync(
                title: "We need to update your program",
                message: $"We've noticed that you've recently switched to {newDrugName}." +
                         $" To ensure you continue to receive content which is relevant to you, we need to adjust your program to support {newDrugName}." +
                         $" Please note, your current program will end and you will restart with the new program.\n\n" +
                         $"What about my measurements?\n" +
                         $"Don't worry! Any measurements you have recorded will be transferred to the new program.",
                cancelButton: "Update program");

            Loading.Instance.Show("Updating program...", false);
            
            if (this.FadeTo != null)
            {
                await this.FadeTo(0);
            }
            
            try
            {
                // Moves this instance to the invitation's program. The response's NewInstanceId
                // drives both the dashboard fetch and the navigation below.
                var response = await this.HealthProgramService.MigrateConflictedWeightProgram(
                    new MigrateConflictedWeightProgramRequest
                    {
                        FromInstanceId = this.InstanceId,
                        ToInvitationId = conflictingProgramInvitation
                    }, default);

                // The returned dashboard is discarded here. The next page receives only the new
                // instance id.
                await this.HealthProgramService.FetchCustomerHealthProgramDashboard(new GetCustomerHealthProgramDashboardRequest
                {
                    InstanceId = response.NewInstanceId
                }, default);
                // wait for transition to complete
                await Task.Delay(TimeSpan.FromSeconds(1));
                
                // The overlay is hidden before navigating, so it does not stay above the new page.
                Loading.Instance.Hide();
                // In Prism, the "../" prefix removes the current page while navigating. The fading
                // dashboard therefore takes this page's place, without animation, for the new
                // instance.
                await this.NavigationService.NavigateAsync(
                    name: "../FadingHealthProgramDashboardPage",
                    parameters: new NavigationParameters
                    {
                        {"InstanceId", response.NewInstanceId},
                    }, animated: false);
            }
            catch (Exception ex)
            {
                // On any failure, the overlay is hidden, the exception is reported to Sentry and
                // logged, the user is told, and the screen goes back.
                Loading.Instance.Hide();
                Sentry.SentrySdk.CaptureException(ex);
                this.Logger.Error(ex, "Error migrating program");

                await this.MobileDialogService.DisplayNativeAlertAsync(
                    title: "Error updating program",
                    message: "An error occurred while updating your program. Please try again later.",
                    cancelButton: "OK");

                await this.NavigationService.GoBackAsync();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Assigned before calling the base, because GetFromCache and Fetch both read
            // InstanceId.
            this.InstanceId = parameters.GetValue<string>("InstanceId");
            
            await base.InitializeAsync(parameters);
        }

        protected override Task<GetCustomerHealthProgramDashboardResponse> GetFromCache()
        {
            return this.HealthProgramService.GetCachedCustomerHealthProgramDashboard(this.InstanceId);
        }

        protected override async Task<GetCustomerHealthProgramDashboardResponse> Fetch(CancellationToken arg)
        {
            return await this.HealthProgramService.FetchCustomerHealthProgramDashboard(new GetCustomerHealthProgramDashboardRequest
            {
                InstanceId = this.InstanceId
            }, arg);
        }

        public override bool WaitForFetchIfNoCache => false;

        public Task ViewCMI(CancellationToken ct)
        {
            return this.Browser.OpenInEmbeddedBrowserAsync(this.Data.Dashboard.TreatmentPlanSummary.DrugCmiUri);
        }

        public async Task LogMeasurement(CancellationToken ct)
        {
            if (this.Data == null)
            {
                return;
            }
            
            // The definitions list every measurement the program tracks. The values are only the
            // latest entries dated today.
            var snapshot = this.Data.Dashboard.MeasurementsSnapshot;
            
            var definitions = snapshot.MeasurementsDefinition.Measurements.ToList();

            // Uses the device's local date. For example, a weight whose latest entry is from
            // yesterday is left out, so only measurements already logged today are passed as
            // existing values.
            var today = NodaTime.LocalDate.FromDateTime(DateTime.Today);
            var measurements = snapshot.LatestMeasurements
                .Where(x => x.Latest != null && x.Latest.ForDate == today)
                .Select(x => x.Latest)
                .ToList();

            // Opened modally with the instance id, so the add page knows which program the values
            // belong to.
            await this.NavigationService.NavigateAsync(
                name: "AddMeasurementsPage",
                parameters: new NavigationParameters
                {
                    {"InstanceId", this.InstanceId},
                    {"MeasurementDefinitions", definitions},
                    {"MeasurementValues", measurements},
                }, useModalNavigation: true, animated: true);
        }

        public Task ViewFaqs(CancellationToken ct)
        {
            return this.Browser.OpenInEmbeddedBrowserAsync(this.Data.Dashboard
                .ProgramMetadata.FaqsUri);
        }

        public async Task LeaveProgram(CancellationToken ct)
        {
            // The flow continues only when the dialog returns true, which is the "Leave program"
            // choice.
            var remove = await this.MobileDialogService.DisplayNativeAlertAsync("Leave program",
                "Once you leave the program, you will no longer receive new content or reminders to track your measurements.\r\n\r\nThe program will be moved into myHealth Programs history.", "Leave program", "Stay in program");

            if (!remove)
            {
                return;
            }

            // Marks the instance "abandoned", with a fixed reason string, before any navigation
            // happens.
            await this.HealthProgramService.SetCustomerHealthProgramStatus(new SetCustomerHealthProgramStatusRequest
            {
                InstanceId = this.InstanceId, Status = "abandoned", Reason = "user initiated"
            }, ct);

            // A non-null survey URL decides both the extra sentence in the alert and which back
            // navigation runs.
            var hasLeavingSurvey = this.Data.Dashboard.ProgramMetadata.OnAbandonSurveyUrl != null;

            // Not awaited, so the back navigation below starts while the alert is still showing.
            this.MobileDialogService
                .DisplayNativeAlertAsync(
                    title: "Program left",
                    message: $"You have left the program. You can rejoin if you change your mind later or continue to use this medication. \n\n" + (hasLeavingSurvey ? $"{Environment.NewLine}{Environment.NewLine}Please take a moment to let us know why you left the program." : ""),
                    cancelButton: "OK")
                .FireAndForgetSafeAsync();

            if (hasLeavingSurvey)
            {
                // Hands the survey URL to the previous page under "ThenLaunchUrl" rather than
                // opening it from here.
                await this.NavigationService.GoBackAsync(new NavigationParameters
                {
                    { "ThenLaunchUrl", this.Data.Dashboard.ProgramMetadata.OnAbandonSurveyUrl },
                });
            }
            else
            {
                await GoBackImpl();
            }
        }

        public async Task ViewProgramContent(CancellationToken ct)
        {
            await this.NavigationService.NavigateAsync(
                name: "HealthProgramActionPlanPage",
                parameters: new NavigationParameters
                {
                    {"InstanceId", this.InstanceId},
                });
        }

        public async Task ViewMyMeasurements(CancellationToken ct)
        {
            await this.NavigationService.NavigateAsync(
                name: "HealthProgramMeasurementsPage",
                parameters: new NavigationParameters
                {
                    {"InstanceId", this.InstanceId},
                });
        }

        private async Task TimeTravel(CancellationToken arg)
        {
            // The time-travel dialog runs in the service for this instance. The fetch afterwards
            // picks up whatever it changed.
            await this.HealthProgramService.DoTimeTravelDialog(this.InstanceId, arg);

            // refetch
            this.FetchCommand.Execute().Subscribe();
        }

        /// <summary>
        /// Declared async void to match the listener signature, so callers cannot await it. The 50
        /// ms delay runs before the refetch is started.
        /// </summary>
        public async void OnPoppingTo(INavigationParameters parameters)
        {
            await Task.Delay(TimeSpan.FromSeconds(0.05));
            // refetch
            this.FetchCommand.Execute().Subscribe();
        }
    }
}
