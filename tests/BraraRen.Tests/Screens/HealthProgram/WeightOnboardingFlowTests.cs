/*
 * Checks that stepping back from the measure-weight step of the weight onboarding flow keeps the
 * invitation. The view model is built with fakes and initialised with an invitation id and a step.
 * After GoBackCommand runs, the single GoBackAsync call must carry a WeightOnboardingState whose
 * InvitationId is "inv-1".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight.Onboarding;
using BraraRen.Mobile.Core.Services.Core.ApplicationState;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.PushNotification;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.HealthProgram;

public class WeightOnboardingFlowTests
{
    [Fact]
    public async Task Going_back_a_step_hands_the_invitation_to_the_previous_page()
    {
        var navigation = Fake<IPlatformNavigationService>.Create();
        // The push-notification and application-state fakes have no handlers, so any call to them
        // returns a completed task or a default value.
        var vm = new WeightOnboardingFlowViewModel(new Lazy<ILogger>(() => Serilog.Core.Logger.None), new Lazy<INavigationService>(() => navigation.Object),
            new Lazy<IHealthProgramService>(() => Fake<IHealthProgramService>.Create().Object), new Lazy<IMobileDialogService>(() => Fake<IMobileDialogService>.Create().Object),
            new Lazy<IPushNotificationService>(() => Fake<IPushNotificationService>.Create().Object), new Lazy<IApplicationStateService>(() => Fake<IApplicationStateService>.Create().Object));
        await vm.InitializeAsync(new NavigationParameters { { "InvitationId", "inv-1" }, { "Step", WeightOnboardingFlowViewModel.Page.MeasureWeight } });

        await vm.GoBackCommand.ExecuteAsync();

        var back = (INavigationParameters)navigation.CallsTo(nameof(IPlatformNavigationService.GoBackAsync)).Single()[0]!;
        Assert.Equal("inv-1", back.GetValue<WeightOnboardingState>("WeightOnboardingState").InvitationId);
    }
}
