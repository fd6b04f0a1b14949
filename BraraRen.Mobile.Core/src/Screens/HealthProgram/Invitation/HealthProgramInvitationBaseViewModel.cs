using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.Invitation
{
    /// <summary>
    /// An invitation to a health program, opened modally with its "InvitationId". Joining either
    /// starts the program's onboarding flow or, where the program has none, accepts the invitation
    /// at once; both end by popping the modal with the new instance id. Declining records the
    /// answer and hands any decline survey to the page below.
    /// </summary>
    public class HealthProgramInvitationBaseViewModel : ScreenStateViewModel<GetCustomerHealthProgramInvitationResponse>
    {
        private readonly Lazy<IHealthProgramService> _healthProgramServiceFactory;
        private readonly Lazy<IMobileDialogService> _mobileDialogServiceFactory;

        public IHealthProgramService HealthProgramService => _healthProgramServiceFactory.Value;
        public IMobileDialogService MobileDialogService => _mobileDialogServiceFactory.Value;

        private string? _invitationId;
        public string? InvitationId
        {
            get => _invitationId;
            set => RaiseAndSetIfChanged(ref _invitationId, value);
        }

        public ReactiveCommand<Unit, Unit> JoinCommand { get; }
        public ReactiveCommand<Unit, Unit> DeclineCommand { get; }

        /// <summary>
        /// The page that walks the customer through joining; null when joining needs no steps.
        /// </summary>
        protected virtual string? OnboardingFlowPage => null;

        public HealthProgramInvitationBaseViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IHealthProgramService> healthProgramServiceFactory,
            Lazy<IMobileDialogService> mobileDialogServiceFactory)
            : base(loggerFactory, navigationServiceFactory)
        {
            _healthProgramServiceFactory = healthProgramServiceFactory;
            _mobileDialogServiceFactory = mobileDialogServiceFactory;

            JoinCommand = CreateCommand(Join);
            DeclineCommand = CreateCommand(Decline);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The id must be known before the base class runs the first fetch.
            InvitationId = parameters.GetValue<string>("InvitationId");

            await base.InitializeAsync(parameters);
        }

        /// <summary>
        /// Invitations are not cached, so the first fetch is always waited for.
        /// </summary>
        protected override Task<GetCustomerHealthProgramInvitationResponse> GetFromCache() =>
            Task.FromResult<GetCustomerHealthProgramInvitationResponse>(null);

        protected override Task<GetCustomerHealthProgramInvitationResponse> Fetch(CancellationToken ct) =>
            HealthProgramService.GetCustomerHealthProgramInvitation(InvitationId, ct);

        private async Task Join(CancellationToken ct)
        {
            if (OnboardingFlowPage is { } page)
            {
                await NavigationService.NavigateAsync(page, new NavigationParameters
                {
                    { "InvitationId", InvitationId }
                });
                return;
            }

            // Same answer the onboarding flows send when they complete.
            var response = await HealthProgramService.SetCustomerInvitationResponse(new SetCustomerInvitationResponseRequest
            {
                InvitationId = InvitationId,
                Response = "active"
            }, ct);

            if (response?.Success != true || response.InstanceId is null)
            {
                await MobileDialogService.DisplayNativeAlertAsync(
                    "Failed to join program",
                    response?.Message ?? "Something went wrong when trying to join the program, please try again later",
                    "OK");
                return;
            }

            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { "NavigateToHealthProgramInstanceId", response.InstanceId }
            }, useModalNavigation: true);
        }

        private async Task Decline(CancellationToken ct)
        {
            await HealthProgramService.SetCustomerInvitationResponse(new SetCustomerInvitationResponseRequest
            {
                InvitationId = InvitationId,
                Response = KnownHealthProgramInvitationStatus.Declined
            }, ct);

            // The programs home page opens the survey once it is back on screen.
            var surveyUrl = Data?.ProgramMetadata?.OnDeclineSurveyUrl;
            var parameters = new NavigationParameters();
            if (!string.IsNullOrWhiteSpace(surveyUrl))
                parameters.Add("ThenLaunchUrl", surveyUrl);

            await NavigationService.GoBackAsync(parameters, useModalNavigation: true);
        }
    }
}
