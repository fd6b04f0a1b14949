/*
 * Tests SetPinViewModel with a no-op logger, a fake navigation service and a fake PIN service.
 * Each test sets PIN and then checks one of three things: the states of the two PIN rules, the
 * calls the fake PIN service recorded, or the button states the view model handed to a fake
 * controller.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Pin;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.Onboarding;

public class SetPinRulesTests
{
    /// <summary>
    /// The fake PIN service is returned beside the view model. Tests can then script its replies
    /// with On or read its recorded calls with CallsTo.
    /// </summary>
    private static (SetPinViewModel Vm, Fake<IPinService> Pins) Create()
    {
        var pins = Fake<IPinService>.Create();
        var vm = new SetPinViewModel(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<INavigationService>(() => Fake<INavigationService>.Create().Object),
            new Lazy<IPinService>(() => pins.Object));
        return (vm, pins);
    }

    /// <summary>
    /// Each row gives a PIN and the expected states of the consecutive-digits rule and the
    /// repeated-digits rule. For example, "1234" and "4321" fail only the first rule, "7772" and
    /// "2777" fail only the second, and "12a4" leaves both Indeterminate.
    /// </summary>
    [Theory]
    [InlineData("1357", ValidationState.Passed, ValidationState.Passed)]
    [InlineData("1123", ValidationState.Passed, ValidationState.Passed)]
    [InlineData("9012", ValidationState.Passed, ValidationState.Passed)]
    [InlineData("1234", ValidationState.Failed, ValidationState.Passed)]
    [InlineData("4321", ValidationState.Failed, ValidationState.Passed)]
    [InlineData("7772", ValidationState.Passed, ValidationState.Failed)]
    [InlineData("2777", ValidationState.Passed, ValidationState.Failed)]
    [InlineData("111", ValidationState.Indeterminate, ValidationState.Failed)]
    [InlineData("12a4", ValidationState.Indeterminate, ValidationState.Indeterminate)]
    public void Rules_judge_the_pin(string pin, ValidationState consecutive, ValidationState repeated)
    {
        var (vm, _) = Create();

        vm.PIN = pin;

        Assert.Equal(consecutive, vm.NonConsecutiveDigitsRule.State);
        Assert.Equal(repeated, vm.NoMoreThanTwoRepeatedDigitsRule.State);
    }

    [Fact]
    public void Only_a_valid_pin_is_saved_with_the_biometric_choice()
    {
        var (vm, pins) = Create();
        vm.UseBio = false;

        // "1234" fails the consecutive-digits rule, so the one expected SetPin call is for "2580".
        // Its arguments are the PIN and false, the UseBio choice.
        vm.PIN = "1234";
        vm.PIN = "2580";

        var saved = Assert.Single(pins.CallsTo(nameof(IPinService.SetPin)));
        Assert.Equal(new object[] { "2580", false }, saved);
    }

    [Fact]
    public void A_pin_that_fails_to_save_leaves_the_button_disabled()
    {
        var (vm, pins) = Create();
        // SetPin now returns a faulted task instead of completing.
        pins.On(nameof(IPinService.SetPin), _ => Task.FromException(new IOException("storage full")));
        var button = Fake<IExternalProceedButtonStateController>.Create();
        vm.ProceedButtonStateController = button.Object;

        vm.PIN = "2580";

        // This takes the first argument of the most recent SetState call, which is the state the
        // button was left in.
        var last = (SelrefenButtonState)button.CallsTo(nameof(IExternalProceedButtonStateController.SetState)).Last()[0]!;
        Assert.Equal(SelrefenButtonStyle.Disabled, last.Style);
    }
}
