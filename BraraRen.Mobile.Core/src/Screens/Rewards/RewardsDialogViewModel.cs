/*
 * Drives a dialog that links a rewards number to the account and then confirms it with a
 * six-character code. The constructor wires up three commands and a set of reactive rules that
 * keep CanLinkRewardsNumber and CanTryVerifyRewardsCode in step with what the user types.
 * OnDialogOpened loads the cached summary and picks the starting Mode. Linking may move Mode to
 * EnterVerificationCode, and a verified summary closes the dialog through Successful. Each command
 * clears CanCloseInternal while its service calls run, so CanCloseDialog refuses to close until
 * the flag is set back.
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
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.SystemDialogs;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Rewards;
using Prism.Services.Dialogs;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class RewardsDialogViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// Services are wrapped in Lazy and resolved on first use through the matching property,
        /// not in the constructor.
        /// </summary>
        private readonly Lazy<IRewardsService> _rewardsService;
        public IRewardsService RewardsService => _rewardsService.Value;

        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        private RewardsDialogMode _mode;
        public RewardsDialogMode Mode { get => _mode; set => RaiseAndSetIfChanged(ref _mode, value);}
        /// <summary>
        /// Returned by CanCloseDialog, so the dialog stays open while a command has it set to
        /// false.
        /// </summary>
        protected bool CanCloseInternal { get; set; } = true;

        private bool _canLinkRewardsNumber;
        public bool CanLinkRewardsNumber { get => _canLinkRewardsNumber; set => RaiseAndSetIfChanged(ref _canLinkRewardsNumber, value); }
        private bool _canTryVerifyRewardsCode;
        public bool CanTryVerifyRewardsCode { get => _canTryVerifyRewardsCode; set => RaiseAndSetIfChanged(ref _canTryVerifyRewardsCode, value);}

        private string _rewardsNumber = "";
        /// <summary>
        /// Requires one letter followed by exactly eight digits, ignoring case. For example,
        /// "a12345678" matches, while "A1234567" (seven digits) does not. The Regex is only built
        /// the first time a non-blank number is checked.
        /// </summary>
        private readonly Lazy<Regex> _rewardsRegexValidator = new(() => new Regex(@"^[A-Z][0-9]{8}$", RegexOptions.Compiled | RegexOptions.IgnoreCase));
        public ValidationRule RewardsValidation = new() { Description = "This doesn't look like a valid rewards number!" };
        /// <summary>
        /// Stored upper-cased, so the bound text field shows capitals whatever the user types.
        /// </summary>
        public string RewardsNumber { get => _rewardsNumber; set => RaiseAndSetIfChanged(ref _rewardsNumber, value.ToUpper()); }

        private string _verificationCode = "";
        public string VerificationCode { get => _verificationCode; set => RaiseAndSetIfChanged(ref _verificationCode, value.ToUpper()); }
        private bool _verificationMessageIsError;
        public bool VerificationMessageIsError { get => _verificationMessageIsError; set => RaiseAndSetIfChanged(ref _verificationMessageIsError, value); }
        private string _verificationCodeMessage;
        public string VerificationCodeMessage { get => _verificationCodeMessage; set => RaiseAndSetIfChanged(ref _verificationCodeMessage, value); }

        public ReactiveCommand<Unit, Unit> LinkRewardsNumberCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ResendCodeCommand { get; set; }  
        public ReactiveCommand<Unit, Unit> VerifyCodeCommand { get; set; }

        public GetRewardsSummaryResponseDTO RewardsSummary {get;set;}
        /// <summary>
        /// Any mode other than ChangeNumber, including the verification mode, gets the "Link my
        /// rewards" caption.
        /// </summary>
        public string TitleForLinkButton => Mode == RewardsDialogMode.ChangeNumber ? "Change Rewards Number" : "Link my rewards";

        public RewardsDialogViewModel(Lazy<ILogger> loggerFactory, Lazy<IRewardsService> rewardsService, Lazy<IMobileDialogService> mobileDialogService)
            :base(loggerFactory)
        {
            _rewardsService = rewardsService;
            _mobileDialogService = mobileDialogService;

            LinkRewardsNumberCommand = CreateCommand(ChangeRewardsNumber);
            VerifyCodeCommand = CreateCommand(VerifyCode);
            // Resend is enabled only while VerifyCode is not executing, so a resend cannot start
            // in the middle of a verification.
            ResendCodeCommand = CreateCommand(ResendCode, VerifyCodeCommand.IsExecuting.Select(x => !x));

            // Blank input is filtered out, so clearing the field leaves the last validation state
            // in place. CanLinkRewardsNumber updates at once. The delay passed to ThrottleToUI is
            // chosen per value: 0.75 s for an invalid number and none for a valid one, before
            // RewardsValidation.State is set.
            this.WhenAnyValue(x => x.RewardsNumber)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => !_rewardsRegexValidator.Value.IsMatch(x))
                .Do(x => CanLinkRewardsNumber = !x)
                .ThrottleToUI(x => x ? TimeSpan.FromSeconds(.75) : TimeSpan.Zero)
                .Subscribe(x => RewardsValidation.State = x ? ValidationState.Invalid : ValidationState.Success);

            //Clear the error message when they clear text
            this.WhenAnyValue(x => x.VerificationCode).Subscribe(x => 
            {
                // Runs on every edit of the code, and also once on subscription, not only when the
                // field is emptied. Resetting the message here is what lets the rule below enable
                // verify again.
                VerificationCodeMessage = null;
            });

            // Verify is allowed only with exactly six characters and no message showing. For
            // example, after a failed attempt the error text blocks a retry until the user edits
            // the code.
            this.WhenAnyValue(x => x.VerificationCode, x => x.VerificationCodeMessage, (code, error) => error == null && code?.Length == 6)
                .Subscribe(x => CanTryVerifyRewardsCode = x);

        }

        public override bool CanCloseDialog() => CanCloseInternal;

        /// <summary>
        /// Mode is assigned last, after the optional prefill, so anything reacting to the mode
        /// change, such as the verification text from TextForMode, already sees the number.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            //Fetch it from the API so we are sure to have it, cue tears
            RewardsSummary = await RewardsService.GetCachedRewardsSummary();

            //Prefill text boxes so dumb unimaginative people can skip typing
            var mode = parameters.GetValue<RewardsDialogMode>("Mode");
            
            // Only the verification mode copies the membership number from the summary; the other
            // modes leave the field as it was.
            if (mode == RewardsDialogMode.EnterVerificationCode)
            {
                RewardsNumber = RewardsSummary.RewardsSummary.MembershipNumber;
            }

            Mode = mode;
        }

        private async Task ChangeRewardsNumber(CancellationToken ct)
        {
            // Does nothing while the typed number fails the pattern check.
            if (!CanLinkRewardsNumber) return;

            // Stays false until the finally block restores it, even when the link call throws.
            CanCloseInternal = false;
            try
            {
                var response = await RewardsService.LinkLoyaltyAccount(new LinkLoyaltyAccountRequestDTO() { RewardsNumber = RewardsNumber }, ct);

                //Sadge moment, we need to do this because the verified state isn't set from the link response
                var rewards = await FetchRewardsSummary();
                // Replaces the typed text with the number the server now holds.
                RewardsNumber = rewards.RewardsSummary.MembershipNumber;

                // A "pending" state switches the dialog to code entry, and a verified account
                // closes it. Any other state leaves the dialog in its current mode.
                if (rewards.RewardsSummary.VerifiedState == "pending")
                {
                    Mode = RewardsDialogMode.EnterVerificationCode;
                }
                else if (rewards.RewardsSummary.Verified)
                {
                    Successful(rewards.RewardsSummary);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                //No more crashes!
                CanCloseInternal = true;
            }
        }

        /// <summary>
        /// Closes the dialog, returning the VerifiedState value under the key "VerifiedState".
        /// </summary>
        private void Successful(CustomerLoyaltyProgramDTO response) => CloseWithParametersCommand.Execute(new DialogParameters() { { nameof(response.VerifiedState), response.VerifiedState } });

        /// <summary>
        /// Failures are logged and shown as the generic error message instead of propagating to the
        /// command. The close flag is restored after the catch.
        /// </summary>
        private async Task ResendCode(CancellationToken ct)
        {
            VerificationCodeMessage = null;
            CanCloseInternal = false;
            try
            {
                await RewardsService.RequestLoyaltyAccountConfirmation(new() { }, ct);
                //Sadge moment, we need to do this because the verified state isn't set from the resend response
                var rewards = await FetchRewardsSummary();

                VerificationMessageIsError = false;
                VerificationCodeMessage = "A new verification code has been sent";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to resend verification code");
                SetUnexpectedError();
            }
            CanCloseInternal = true;
        }

        private void SetUnexpectedError()
        {
            VerificationMessageIsError = true;
            VerificationCodeMessage = "An unexpected error occurred.\r\nPlease try again later.";
        }

        /// <summary>
        /// A failed confirm call is logged and flagged, but the summary is still fetched
        /// afterwards. If the summary reports the account verified, the dialog closes. Otherwise
        /// the retry message replaces whatever text was set.
        /// </summary>
        private async Task VerifyCode(CancellationToken ct)
        {
            VerificationCodeMessage = null;
            CanCloseInternal = false;
            try
            {
                await RewardsService.ConfirmLoyaltyAccount(new() { Token = VerificationCode }, ct);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to verify code");
                SetUnexpectedError();
            }
            var rewards = await FetchRewardsSummary();
            CanCloseInternal = true;

            if(rewards.RewardsSummary.Verified)
            {
                Successful(rewards.RewardsSummary);
            }
            else
            {
                VerificationMessageIsError = true;
                VerificationCodeMessage = "Something went wrong while verifying this code, please try again or request a new code.";
            }
        }

        /// <summary>
        /// Sends a fresh empty request with a default token, so a command's cancellation token does
        /// not cancel this fetch.
        /// </summary>
        private async Task<GetRewardsSummaryResponseDTO> FetchRewardsSummary() =>
            await RewardsService.FetchRewardsSummary(new(), default);

        /// <summary>
        /// Maps each mode to a title and body. The verification body embeds the current
        /// RewardsNumber, so it reflects the number set before Mode changes.
        /// </summary>
        public RewardsDialogText TextForMode(RewardsDialogMode mode) =>
            mode switch
            {
                RewardsDialogMode.ChangeNumber => new RewardsDialogText(
                    "Change Rewards Number", "Please enter your card number.\r\nWe will then send a verification code to the email address or mobile number associated with your Rewards card."),
                RewardsDialogMode.SetNumberForMultipleMatch => new RewardsDialogText(
                    "Sorry we were unable to match you to your Rewards account.", "Please enter your card number so we can better match you to your REWARDS account."),
                RewardsDialogMode.EnterVerificationCode => new RewardsDialogText(
                    "Verify your Rewards account", $"To protect your privacy, we've sent a verification code to the email address or mobile number associated with your Rewards card {RewardsNumber}"),
            };
    }
}
