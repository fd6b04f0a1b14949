/*
 * Holds the state and actions behind the health program home page. The base ScreenStateViewModel
 * loads a summary into Data through GetFromCache and Fetch. Two reactive pipelines derive the tab
 * titles with their counts, and the list for the current Mode, from Data and Mode. Tapping an item
 * routes by its instance and invitation status to the dashboard, a rejoin prompt or invitation
 * onboarding. Navigation parameters can choose the starting mode, redirect to a dashboard after a
 * modal pops, or open a URL in an embedded browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Controls.ModeSelector;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Core.Analytics;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using BraraRen.Mobile.Core.Services.User;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Home
{
    public class HealthProgramsHomeViewModel : ScreenStateViewModel<GetCustomerHealthProgramSummaryResponse>, IRefreshOnSubsequentAppearances, IEarlyModalPopListener, IMode<HealthProgramHomeMode>
    {
        /// <summary>
        /// Services are held as Lazy values and resolved on the first read of their property.
        /// </summary>
        private readonly Lazy<IUserService> _userServiceFactory;

        public IUserService UserService => _userServiceFactory.Value;

        private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
        public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
        
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        private readonly Lazy<IBrowser> _browserFactory;
        public IBrowser Browser => _browserFactory.Value;

        
        /// <summary>
        /// Mode keeps the enum's zero value until InitializeAsync or the selector sets it.
        /// </summary>
        private HealthProgramHomeMode _mode;

        public HealthProgramHomeMode Mode
        {
            get => _mode;
            set => RaiseAndSetIfChanged(ref _mode, value);
        }


        /// <summary>
        /// The pipeline in the constructor always assigns a new list, so a change is raised and the
        /// list rebinds.
        /// </summary>
        public List<HealthProgramSummaryItemViewModel> CurrentData
        {
            get => _currentItems;
            set => RaiseAndSetIfChanged(ref _currentItems, value);
        }

        public string InvitationsTitle
        {
            get => _invitationsTitle;
            set => RaiseAndSetIfChanged(ref _invitationsTitle, value);
        }

        public string ActiveTitle
        {
            get => _activeTitle;
            set => RaiseAndSetIfChanged(ref _activeTitle, value);
        }

        public string HistoryTitle
        {
            get => _historyTitle;
            set => RaiseAndSetIfChanged(ref _historyTitle, value);
        }

        /// <summary>
        /// These titles are shown only until the first non-null Data replaces them with the "New" /
        /// "Joined" / "History" forms.
        /// </summary>
        private List<HealthProgramSummaryItemViewModel> _currentItems = new();
        private string _invitationsTitle = "Invitations";
        private string _activeTitle = "Active";
        private string _historyTitle = "History";


        public ReactiveCommand<HealthProgramSummaryItemViewModel, Unit> SummaryItemTappedCommand { get; }

        public HealthProgramsHomeViewModel(Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IHealthProgramService> healthProgramServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory,
            Lazy<IBrowser> browserFactory,
            Lazy<IUserService> userServiceFactory) : base(loggerFactory, navigationServiceFactory)
            
        {
            _healthProgramServiceFactory = healthProgramServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;
            _browserFactory = browserFactory;
            _userServiceFactory = userServiceFactory;
            
            // Titles are recomputed for every non-null Data. For example, 3 invitations give "New
            // (3)", and 0 gives plain "New".
            this.WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .Subscribe(x =>
                {
                    InvitationsTitle = x.ActiveInvitations.Count > 0
                        ? $"New ({x.ActiveInvitations.Count})"
                        : "New";
                    ActiveTitle = x.ActiveInstances.Count > 0 ? $"Joined ({x.ActiveInstances.Count})" : "Joined";
                    HistoryTitle = x.History.Count > 0 ? $"History ({x.History.Count})" : "History";
                });
            
            // This emits whenever Data or Mode changes, once Data is non-null, and wraps each
            // summary of the chosen list in an item view model. A mode outside the three cases
            // throws ArgumentOutOfRangeException inside the pipeline.
            this.WhenAnyValue(x => x.Data, x=>x.Mode).Where(x=>x.Item1 != null).Select(x => x.Item2 switch
            {
                HealthProgramHomeMode.Invitations => x.Item1.ActiveInvitations,
                HealthProgramHomeMode.Active => x.Item1.ActiveInstances,
                HealthProgramHomeMode.History => x.Item1.History,
                _ => throw new ArgumentOutOfRangeException()
            }).Select(x=>x.Select(y=>new HealthProgramSummaryItemViewModel(y)).ToList()).Subscribe(x => CurrentData = x);
            
            
            // The command passes the tapped item and a CancellationToken to SummaryItemTapped.
            SummaryItemTappedCommand =
                this.CreateCommand<HealthProgramSummaryItemViewModel>(this.SummaryItemTapped);
        }

        private async Task SummaryItemTapped(HealthProgramSummaryItemViewModel item, CancellationToken ct)
        {
            Logger.Information("{@Item}", item);
            
            // Cases are tested in order. An "active" or "completed" instance opens its dashboard.
            // An "abandoned" instance whose invitation is "active" or "accepted" goes through the
            // rejoin flow. Any other item whose invitation is "active" or "declined" opens
            // onboarding, for example instance "abandoned" with invitation "declined". Everything
            // else does nothing.
            switch (item.Item.InstanceStatus)
            {
                case "active":
                case "completed":
                    await NavigationService.NavigateAsync("HealthProgramDashboardPage",
                        ("InstanceId", item.Item.InstanceId));
                    return;
                case "abandoned" when (item.Item.InvitationStatus is "active" or "accepted"):
                    {
                        // A conflicting program blocks rejoining outright, so the status is left
                        // unchanged.
                        if(item.Item.Flags.Contains("cannot_rejoin_due_to_conflicting_program"))
                        {
                            await MobileDialogService.DisplayNativeAlertAsync("Cannot rejoin", "You cannot rejoin this program as you currently have a conflicting active program or invitation", "Ok");
                            return;
                        }
                        
                        // The alert returns false for "Not right now", which ends the flow without
                        // changing anything.
                        if (!await MobileDialogService.DisplayNativeAlertAsync("Rejoin this program?",
                            "You can rejoin this program and it will be added to your active programs.", "Rejoin",
                            "Not right now"))
                        {
                            return;
                        }
                    
                        // If this request throws, the confirmation and navigation below are
                        // skipped.
                        await HealthProgramService.SetCustomerHealthProgramStatus(
                            new SetCustomerHealthProgramStatusRequest()
                            {
                                InstanceId = item.Item.InstanceId,
                                Status = "active"
                            }, ct);

                        // This alert is not awaited, so navigation to the dashboard goes ahead
                        // while it is showing.
                        MobileDialogService.DisplayNativeAlertAsync(
                            "Rejoined",
                            "You've rejoined this program.", "Ok").FireAndForgetSafeAsync();
                        
                        await NavigationService.NavigateAsync("HealthProgramDashboardPage",
                            ("InstanceId", item.Item.InstanceId));
                        return;
                    }
                case var _ when item.Item.InvitationStatus is "active" or "declined":
                    await LaunchOnboardingForInvitation(item.Item);
                    break;
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // An explicit mode parameter wins. Otherwise Active is chosen only if Data is already
            // loaded and has active instances. In every other case Mode stays as it was, and a
            // null Data counts as false.
            HealthProgramHomeMode? mode = parameters.GetValue<HealthProgramHomeMode?>("HealthProgramMode");

            if (mode.HasValue)
            {
                Mode = mode.GetValueOrDefault();
            }
            else if (Data?.ActiveInstances.Any() == true)
            {
                Mode = HealthProgramHomeMode.Active;
            }
        }

        private async Task LaunchOnboardingForInvitation(HealthProgramSummaryItem item)
        {
            // Only "weight" gets its own page; any other kind, including null, uses the base
            // invitation page.
            var page = item.ProgramKind switch
            {
                "weight" => "WeightHealthProgramInvitationPage",
                _ => "HealthProgramInvitationBasePage",
            };
            
            // The page is pushed inside a new BaseNavigationPage, and the third argument asks
            // Prism for modal navigation.
            await NavigationService.NavigateAsync($"BaseNavigationPage/{page}", new NavigationParameters()
            {
                {"InvitationId", item.InvitationId}
            }, true);
        }

        /// <summary>
        /// These two overrides feed the base screen-state flow, one with a cached summary and one
        /// with a fresh fetch sent as an empty request.
        /// </summary>
        protected override Task<GetCustomerHealthProgramSummaryResponse> GetFromCache()
        {
            return HealthProgramService.GetCachedHealthProgramsSummary();
        }

        protected override Task<GetCustomerHealthProgramSummaryResponse> Fetch(CancellationToken arg)
        {
            return HealthProgramService.FetchHealthProgramsSummary(new GetCustomerHealthProgramSummaryRequest(), arg);
        }

        public void OnPoppingTo(INavigationParameters parameters)
        {
            // After a modal pops back with an instance id, this opens the fading dashboard without
            // animation and without awaiting it.
            if(parameters.ContainsKey("NavigateToHealthProgramInstanceId")) {
                var instanceId = parameters.GetValue<string>("NavigateToHealthProgramInstanceId");
                NavigationService.NavigateAsync("FadingHealthProgramDashboardPage",
                    new NavigationParameters() { { "InstanceId", instanceId } }, null, false);
            }
            
            // A refetch runs on every pop back, whether or not a redirect happened.
            FetchCommand.Execute().Subscribe();

            
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // The URL is opened only when "ThenLaunchUrl" is present, after the base has handled
            // the navigation.
            if (parameters.TryGetValue<string>("ThenLaunchUrl", out var url))
            {
                await Browser.OpenInEmbeddedBrowserAsync(url);
            }
        }

        
    }
}
