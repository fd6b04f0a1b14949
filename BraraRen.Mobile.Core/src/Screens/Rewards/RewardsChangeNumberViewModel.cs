/*
 * Holds the state behind the change-rewards-number screen and submits the new number. Each edit of
 * RewardsNumber is upper-cased, checked against a one-letter, eight-digit pattern, and drives both
 * CanLinkRewardsNumber, which gates submission, and RewardsValidation.State, which the page shows
 * as an error. InitializeAsync fills CurrentRewardsNumber from the rewards summary.
 * LinkRewardsNumberCommand sends the number to the rewards service, then either confirms and goes
 * back or shows an error alert.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Rewards;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Services.Rewards;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ValidationState = BraraRen.Mobile.Core.Helpers.Validation.ValidationState;

namespace BraraRen.Mobile.Core.Screens.Rewards;

public class RewardsChangeNumberViewModel : BaseRewardsViewModel
{
    private readonly Lazy<IPageDialogService> _mobileDialogService;

    public IPageDialogService MobileDialogService => _mobileDialogService.Value;


    private bool _canLinkRewardsNumber;

    public bool CanLinkRewardsNumber
    {
        get => _canLinkRewardsNumber;
        set => RaiseAndSetIfChanged(ref _canLinkRewardsNumber, value);
    }

    private string _rewardsNumber;

    public string RewardsNumber
    {
        get => _rewardsNumber;
        // Upper-casing here means the number sent to the service, and the case-sensitive echo
        // check in LinkRewardsNumber, both use the "A12345678" form even when "a12345678" was
        // typed.
        set => RaiseAndSetIfChanged(ref _rewardsNumber, value.ToUpper());
    }

    private string _currentRewardsNumber;

    public string CurrentRewardsNumber
    {
        get => _currentRewardsNumber;
        set => RaiseAndSetIfChanged(ref _currentRewardsNumber, value);
    }

    public ReactiveCommand<Unit, Unit> LinkRewardsNumberCommand { get; set; }

    /// <summary>
    /// The pattern is one letter followed by exactly eight digits. "A12345678" matches, while
    /// "A1234567" (seven digits) and "12345678A" do not.
    /// </summary>
    private readonly Lazy<Regex> _rewardsRegexValidator = new(() =>
        new Regex("^[A-Z][0-9]{8}$", RegexOptions.IgnoreCase | RegexOptions.Compiled)
    );

    public ValidationRule RewardsValidation = new()
    {
        Description = "This doesn't look like a valid rewards number!"
    };

    public RewardsChangeNumberViewModel(Lazy<Serilog.ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory, Lazy<IRewardsService> rewardsServiceFactory, Lazy<IPageDialogService> mobileDialogService) : base(loggerFactory, navigationServiceFactory, rewardsServiceFactory)
    {
        _mobileDialogService = mobileDialogService;

        LinkRewardsNumberCommand = CreateCommand(LinkRewardsNumber);

        // Blank input is filtered out, so clearing the entry keeps the last validity. For
        // "A1234567", IsMatch is false, so x is true: CanLinkRewardsNumber turns false at once,
        // and the state becomes Failed through the 0.75 s branch of the selector. A match selects
        // TimeSpan.Zero and sets Passed.
        this.WhenAnyValue(x => x.RewardsNumber)
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Select(x => !_rewardsRegexValidator.Value.IsMatch(x))
            .Do(x => CanLinkRewardsNumber = !x)
            .ThrottleToUI(x => x ? TimeSpan.FromSeconds(0.75) : TimeSpan.Zero)
            .Subscribe(x => RewardsValidation.State = x ? ValidationState.Failed : ValidationState.Passed);
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        // RewardsSummary is read only after base initialisation has completed.
        CurrentRewardsNumber = RewardsSummary.MembershipNumber;
    }

    private async Task LinkRewardsNumber(CancellationToken ct)
    {
        // This guard repeats the page's disabled styling in code, so an invalid number is never
        // sent even if the command is executed.
        if (!CanLinkRewardsNumber)
        {
            return;
        }

        try
        {
            var result = await _rewardsService.LinkLoyaltyAccount(
                new LinkLoyaltyAccountRequestDTO
                {
                    RewardsNumber = RewardsNumber
                }, ct);

            // A successful call still counts as a failure unless the returned membership number
            // equals the one submitted.
            if (result.Summary.MembershipNumber != RewardsNumber)
            {
                await MobileDialogService.DisplayAlertAsync("Error",
                    "Something went wrong while changing this code, please try again or request a new code.", "Ok");
                return;
            }

            TryShowToast("Your rewards number has been changed successfully!");

            // Navigation back happens only after the toast is requested, so the confirmation
            // follows the user off this screen.
            await GoBackCommand.ExecuteAsync();
        }
        catch(Exception e)
        {
            // Any exception from the call or the navigation, including cancellation through ct, is
            // logged and shown with the same alert as a mismatch.
            Logger.Error(e, "An error occurred when attempting to change rewards code");
            await MobileDialogService.DisplayAlertAsync("Error",
                "Something went wrong while changing this code, please try again or request a new code.", "Ok");
        }
    }
}
