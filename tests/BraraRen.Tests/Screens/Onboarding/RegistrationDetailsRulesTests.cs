/*
 * Checks the registration details rules. Create builds the view model over an OnboardingState
 * whose details pass by default, so each test changes only the field under test. Tapping the
 * disabled continue button runs validation. The tests then read a field's validation state, the
 * button style from GetDesiredState, or the dialog fake's calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.RegistrationDetails;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using NodaTime;
using Prism.Navigation;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Tests.Screens.Onboarding;

public class RegistrationDetailsRulesTests
{
    /// <summary>
    /// Read once from the clock; the birthdays below are counted back from this date.
    /// </summary>
    private static readonly LocalDate Today = LocalDate.FromDateTime(DateTime.Today);

    private static (RegistrationDetailsViewModel Vm, Fake<IMobileDialogService> Dialogs) Create(
        string given = "Jo", string surname = "Citizen", string email = "jo@mail.example",
        string mobile = "0412 345 678", LocalDate? dateOfBirth = null, bool acceptsTerms = true)
    {
        // A plain SynchronizationContext posts continuations to the thread pool, so awaits inside
        // the view model can finish while the test blocks in Wait.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        // Each call gets its own dialog fake, so one view model's alerts are counted separately
        // from another's.
        var dialogs = Fake<IMobileDialogService>.Create();
        var state = new OnboardingState
        {
            RegistrationDetails = new CreateAccountRegistrationDetailsDTO
            {
                GivenName = given, Surname = surname, ContactEmail = email, MobileNumber = mobile,
                DateOfBirth = dateOfBirth, AcceptsTerms = acceptsTerms
            }
        };
        var vm = new RegistrationDetailsViewModel(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<INavigationService>(() => Fake<INavigationService>.Create().Object),
            state,
            new Lazy<IBrowser>(() => Fake<IBrowser>.Create().Object),
            new Lazy<IMobileDialogService>(() => dialogs.Object),
            new Lazy<IGoCodeService>(() => Fake<IGoCodeService>.Create().Object));
        return (vm, dialogs);
    }

    [Theory]
    [InlineData(0, ValidationState.Passed)]   // fourteenth birthday today
    [InlineData(1, ValidationState.Failed)]   // a day short of fourteen
    public void Customer_must_be_at_least_fourteen(int daysAfterFourteenthBirthday, ValidationState expected)
    {
        // Being born exactly fourteen years ago passes; one day later means the fourteenth
        // birthday is tomorrow, which fails.
        var (vm, _) = Create(dateOfBirth: Today.PlusYears(-14).PlusDays(daysAfterFourteenthBirthday));

        // Wait blocks until validation has finished, because these tests are synchronous and
        // cannot await.
        vm.OnDisabledButtonTap().Wait();

        Assert.Equal(expected, vm.DateOfBirthValidation.State);
    }

    /// <summary>
    /// Spaces, dashes and a +61 prefix are accepted. A number starting 03 instead of 04, one that
    /// is a digit short, or an empty one fails.
    /// </summary>
    [Theory]
    [InlineData("0412 345 678", ValidationState.Passed)]
    [InlineData("+61 412-345-678", ValidationState.Passed)]
    [InlineData("0312 345 678", ValidationState.Failed)]
    [InlineData("0412 345 67", ValidationState.Failed)]
    [InlineData("", ValidationState.Failed)]
    public void Mobile_must_be_an_australian_mobile(string mobile, ValidationState expected)
    {
        var (vm, _) = Create(mobile: mobile);

        vm.OnDisabledButtonTap().Wait();

        Assert.Equal(expected, vm.MobileValidation.State);
    }

    [Theory]
    [InlineData("J", "Citizen", "jo@mail.example")]
    [InlineData("Jo", "C", "jo@mail.example")]
    [InlineData("Jo", "Citizen", "jo@")]
    public void A_short_name_or_bad_email_keeps_continue_disabled(string given, string surname, string email)
    {
        // Each case breaks exactly one of given name, surname or email, passed in that order.
        var (vm, _) = Create(given, surname, email);

        vm.OnDisabledButtonTap().Wait();

        Assert.Equal(SelrefenButtonStyle.Disabled, vm.GetDesiredState().Style);
    }

    [Fact]
    public void Valid_details_need_the_terms_accepted_to_continue()
    {
        var (accepted, _) = Create();
        accepted.OnDisabledButtonTap().Wait();
        Assert.Equal(SelrefenButtonStyle.Primary, accepted.GetDesiredState().Style);

        var (notAccepted, dialogs) = Create(acceptsTerms: false);
        notAccepted.OnDisabledButtonTap().Wait();
        Assert.Equal(SelrefenButtonStyle.Disabled, notAccepted.GetDesiredState().Style);
        Assert.Equal(ValidationState.Failed, notAccepted.AcceptsTermsValidation.State);
        // Failing the terms check is expected to raise exactly one native alert.
        Assert.Single(dialogs.CallsTo(nameof(IMobileDialogService.DisplayNativeAlertAsync)));
    }
}
