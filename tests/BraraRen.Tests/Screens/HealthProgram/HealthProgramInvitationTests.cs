/*
 * Checks what answering a health-program invitation does. A shared helper builds either the base
 * or the weight-specific invitation view model from the same four lazy services and initialises it
 * with invitation "inv-1". Each test then runs join or decline and inspects the recorded calls on
 * the health and navigation fakes. A plain join or decline records an answer through
 * SetCustomerInvitationResponse and goes back, while joining the weight variant skips the answer
 * and opens its onboarding flow.
 */
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Screens.HealthProgram.Invitation;
using BraraRen.Mobile.Core.Screens.HealthProgram.Weight;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.HealthProgram;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.HealthProgram;

public class HealthProgramInvitationTests
{
    /// <summary>
    /// Every invitation answer succeeds with instance "p1", and the fake wraps this object in a
    /// completed task. xUnit builds a new class instance per test, so each test starts with empty
    /// call logs.
    /// </summary>
    private readonly Fake<IHealthProgramService> _health = Fake<IHealthProgramService>.Create()
        .On(nameof(IHealthProgramService.SetCustomerInvitationResponse), _ => new SetCustomerInvitationResponseResponse { Success = true, InstanceId = "p1" });
    private readonly Fake<IPlatformNavigationService> _navigation = Fake<IPlatformNavigationService>.Create();

    /// <summary>
    /// The factory receives the services in the order logger, navigation, health, dialog, and the
    /// lambdas pass them straight to the constructors in that order.
    /// </summary>
    private async Task<T> Open<T>(Func<Lazy<ILogger>, Lazy<INavigationService>, Lazy<IHealthProgramService>, Lazy<IMobileDialogService>, T> create)
        where T : HealthProgramInvitationBaseViewModel
    {
        var vm = create(new Lazy<ILogger>(() => Serilog.Core.Logger.None), new Lazy<INavigationService>(() => _navigation.Object),
            new Lazy<IHealthProgramService>(() => _health.Object), new Lazy<IMobileDialogService>(() => Fake<IMobileDialogService>.Create().Object));
        await vm.InitializeAsync(new NavigationParameters { { "InvitationId", "inv-1" } });
        return vm;
    }

    [Fact]
    public async Task Joining_accepts_the_invitation_and_returns_the_new_program()
    {
        var vm = await Open((l, n, h, d) => new HealthProgramInvitationBaseViewModel(l, n, h, d));

        await vm.JoinCommand.Execute().ToTask();

        var answer = (SetCustomerInvitationResponseRequest)_health.CallsTo(nameof(IHealthProgramService.SetCustomerInvitationResponse)).Single()[0]!;
        Assert.Equal(("inv-1", "active"), (answer.InvitationId, answer.Response));
        var back = (INavigationParameters)_navigation.CallsTo(nameof(IPlatformNavigationService.GoBackAsync)).Single()[0]!;
        // The instance id returned by the service is handed back, so the previous page can open
        // the newly joined program.
        Assert.Equal("p1", back.GetValue<string>("NavigateToHealthProgramInstanceId"));
    }

    [Fact]
    public async Task Joining_a_weight_program_starts_its_onboarding_flow_instead()
    {
        var vm = await Open((l, n, h, d) => new WeightHealthProgramInvitationViewModel(l, n, h, d));

        await vm.JoinCommand.Execute().ToTask();

        // The weight variant records no answer at all; exactly one NavigateAsync call is expected,
        // with the page name as its first argument and its parameters as its second.
        Assert.Empty(_health.CallsTo(nameof(IHealthProgramService.SetCustomerInvitationResponse)));
        var (name, parameters) = _navigation.CallsTo(nameof(IPlatformNavigationService.NavigateAsync)).Select(a => ((string)a[0]!, (INavigationParameters)a[1]!)).Single();
        Assert.Equal(("WeightOnboardingFlowPage", "inv-1"), (name, parameters.GetValue<string>("InvitationId")));
    }

    [Fact]
    public async Task Declining_records_the_answer_and_closes()
    {
        var vm = await Open((l, n, h, d) => new HealthProgramInvitationBaseViewModel(l, n, h, d));

        await vm.DeclineCommand.Execute().ToTask();

        var answer = (SetCustomerInvitationResponseRequest)_health.CallsTo(nameof(IHealthProgramService.SetCustomerInvitationResponse)).Single()[0]!;
        Assert.Equal(KnownHealthProgramInvitationStatus.Declined, answer.Response);
        Assert.Single(_navigation.CallsTo(nameof(IPlatformNavigationService.GoBackAsync)));
    }
}
