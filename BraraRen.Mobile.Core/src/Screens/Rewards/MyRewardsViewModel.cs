/*
 * Drives the rewards screen, which has a setup flow for linking and verifying a rewards number and
 * a view of balances, monthly-grouped transactions and offers. Fetch loads the transaction history
 * and the verification contact, then returns the loyalty summary. Each non-null Data value goes to
 * OnNewData, which picks the screen Mode and SetupMode and, once the account is verified, loads
 * offers through FetchOffers and ProcessOffers. In setup, a regex-validated number is linked, then
 * a six-character code is verified, and a resend is limited by a 60-second countdown. On later
 * appearances, OnNavigatedTo restores Data from the cached summary instead of calling the server.
 */
using AiForms.Dialogs;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using NodaTime;
using OneOf;
using Prism.Navigation;
using Prism.Services.Dialogs;
using ReactiveMarbles.Mvvm;
using ReactiveUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Offers;
using BraraRen.Mobile.Core.Services.Rewards;
using BraraRen.Mobile.Core.Services.User;
using CustomerApi.Shared.DTO;
using DynamicData;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    /// <summary>
    /// Screen state is a CustomerLoyaltyProgramDTO, and IRefreshOnSubsequentAppearances is met by
    /// the reload logic in OnNavigatedTo.
    /// </summary>
    public class MyRewardsViewModel : ScreenStateViewModel<CustomerLoyaltyProgramDTO>, IRefreshOnSubsequentAppearances
    {
        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved only when its property is first read,
        /// not when the view model is built.
        /// </summary>
        private readonly Lazy<IRewardsService> _rewardsService;
        public IRewardsService RewardsService => _rewardsService.Value;

        private readonly Lazy<IUserService> _userService;
        public IUserService UserService => _userService.Value;

        private readonly Lazy<IDialogService> _dialogService;
        public IDialogService DialogService => _dialogService.Value;

        private readonly Lazy<IMobileDialogService> _mobileDialogService;
        public IMobileDialogService MobileDialogService => _mobileDialogService.Value;

        private readonly Lazy<IOfferService> _offerServiceFactory;
        public IOfferService OfferService => _offerServiceFactory.Value;

        #region Properties
        public RewardsScreenMode Mode
        {
            get => _mode;
            set => RaiseAndSetIfChanged(ref _mode, value);
        }
        private RewardsScreenMode _mode;

        public RewardScreenSetupMode SetupMode
        {
            get => _setupMode;
            set => RaiseAndSetIfChanged(ref _setupMode, value);
        }
        private RewardScreenSetupMode _setupMode;

        public RewardsScreenOffersMode OffersMode
        {
            get => _offersMode;
            // Notifications for the offer lists and counts are raised even though this setter does
            // not change them, so views that choose what to show by mode re-read them whenever the
            // mode is set.
            set
            {
                RaiseAndSetIfChanged(ref _offersMode, value);
                RaisePropertyChanged(nameof(ActivatedOffers));
                RaisePropertyChanged(nameof(OffersForYou));
                RaisePropertyChanged(nameof(NonInteractiveOffers));
                RaisePropertyChanged(nameof(AllOffersCount));
                RaisePropertyChanged(nameof(OffersJustForYouCount));
            }
        }
        private RewardsScreenOffersMode _offersMode;

        public decimal? RewardsPoints
        {
            get => _rewardsPoints;
            set => RaiseAndSetIfChanged(ref _rewardsPoints, value);
        }
        private decimal? _rewardsPoints;

        public decimal? RewardsDollars
        {
            get => _rewardsDollars;
            set => RaiseAndSetIfChanged(ref _rewardsDollars, value);
        }
        private decimal? _rewardsDollars;

        public string RewardsNumber
        {
            get => _rewardsNumber;
            // The value is upper-cased before it is stored, so typing "a12345678" stores
            // "A12345678"; assigning null throws from ToUpper.
            set => RaiseAndSetIfChanged(ref _rewardsNumber, value.ToUpper());
        }
        private string _rewardsNumber;

        /// <summary>
        /// Holds the membership number from the latest summary whether or not it is verified, and
        /// TextForMode shows it in the verification heading; RewardsNumber is the field the user
        /// edits.
        /// </summary>
        public string CurrentRewardsNumber
        {
            get => _currentRewardsNumber;
            set => RaiseAndSetIfChanged(ref _currentRewardsNumber, value);
        }
        private string _currentRewardsNumber;

        public string UserName
        {
            get => _userName;
            set => RaiseAndSetIfChanged(ref _userName, value);
        }
        private string _userName;

        public List<GroupedTransactionList> Transactions
        {
            get => _transactions;
            set => RaiseAndSetIfChanged(ref _transactions, value);
        }
        private List<GroupedTransactionList> _transactions = new();

        public bool CanLinkRewardsNumber
        {
            get => _canLinkRewardsNumber;
            set => RaiseAndSetIfChanged(ref _canLinkRewardsNumber, value);
        }
        private bool _canLinkRewardsNumber;

        /// <summary>
        /// Kept up to date by the subscription in the constructor: true only when the code is
        /// exactly six characters and no message is showing.
        /// </summary>
        public bool CanTryVerifyRewardsCode
        {
            get => _canTryVerifyRewardsCode;
            set => RaiseAndSetIfChanged(ref _canTryVerifyRewardsCode, value);
        }
        private bool _canTryVerifyRewardsCode;

        /// <summary>
        /// Counts down from 59 to 0 through StartResendTimer, and ResendCode returns early while it
        /// is above zero.
        /// </summary>
        public int SecondsUntilCanResendCode
        {
            get => _secondsUntilCanResendCode;
            set => RaiseAndSetIfChanged(ref _secondsUntilCanResendCode, value);
        }
        private int _secondsUntilCanResendCode;

        public string VerificationContact
        {
            get => _verificationContact;
            set => RaiseAndSetIfChanged(ref _verificationContact, value);
        }
        private string _verificationContact;

        public string VerificationCode
        {
            get => _verificationCode;
            set => RaiseAndSetIfChanged(ref _verificationCode, value.ToUpper());
        }
        /// <summary>
        /// Starts as an empty string rather than null, so the length check sees 0 and the ToUpper
        /// setter is never reached with null by default.
        /// </summary>
        private string _verificationCode = "";

        public bool VerificationMessageIsError
        {
            get => _verificationMessageIsError;
            set => RaiseAndSetIfChanged(ref _verificationMessageIsError, value);
        }
        private bool _verificationMessageIsError;

        public string VerificationCodeMessage
        {
            get => _verificationCodeMessage;
            set => RaiseAndSetIfChanged(ref _verificationCodeMessage, value);
        }
        private string _verificationCodeMessage;

        public override bool WaitForFetchIfNoCache => false;

        #region Offers
        public int AllOffersCount
        {
            get => _allOffersCount;
            set => RaiseAndSetIfChanged(ref _allOffersCount, value);
        }
        private int _allOffersCount;

        public int OffersJustForYouCount
        {
            get => _offersJustForYouCount;
            set => RaiseAndSetIfChanged(ref _offersJustForYouCount, value);
        }
        private int _offersJustForYouCount;

        public int ActivatedOffersCount
        {
            get => _activatedOffersCount;
            set => RaiseAndSetIfChanged(ref _activatedOffersCount, value);
        }
        private int _activatedOffersCount;

        /// <summary>
        /// Keeps the raw offer list so that OnOfferUpdated can swap one entry and rebuild every
        /// derived list and count from it.
        /// </summary>
        private List<CustomerOfferDTO> _allOffers;

        public List<RewardsOfferViewModel> OffersForYou
        {
            get => _offersForYou;
            set => RaiseAndSetIfChanged(ref _offersForYou, value);
        }
        private List<RewardsOfferViewModel> _offersForYou;

        public List<RewardsOfferViewModel> ActivatedOffers
        {
            get => _activatedOffers;
            set => RaiseAndSetIfChanged(ref _activatedOffers, value);
        }
        private List<RewardsOfferViewModel> _activatedOffers;

        public List<RewardsOfferViewModel> NonInteractiveOffers
        {
            get => _nonInteractiveOffers;
            set => RaiseAndSetIfChanged(ref _nonInteractiveOffers, value);
        }
        private List<RewardsOfferViewModel> _nonInteractiveOffers;

        /// <summary>
        /// Accepts exactly one letter followed by eight digits, in either case: "A12345678"
        /// matches, while "A1234567" (seven digits) and "12345678A" do not. The pattern is compiled
        /// on the first validation.
        /// </summary>
        private readonly Lazy<Regex> _rewardsRegexValidator = new (() => new Regex("^[A-Z][0-9]{8}$", RegexOptions.IgnoreCase | RegexOptions.Compiled));
        #endregion
        #endregion
        #region Commands
        /// <summary>
        /// Used to trigger the rewards number linking operation.
        /// </summary>
        public ReactiveCommand<Unit, Unit> LinkRewardsNumberCommand { get; set; }
        /// <summary>
        /// Used to trigger navigation to the change rewards number page where the consumer is shown a list of all rewards numbers linked to them
        /// to either link a new rewards number or unlink an outdated one (where they can also choose to replace their current one).
        /// Unlinking and replacing (which is actually unlink+link) both set the 'Mode' state back to NotSetup.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ChangeRewardsNumberCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ResendCodeCommand { get; set; }
        public ReactiveCommand<Unit, Unit> VerifyCodeCommand { get; set; }
        public ReactiveCommand<Unit, Unit> ViewRewardsCardCommand { get; set; }
        public ReactiveCommand<RewardsOfferViewModel, Unit> ViewRewardsOfferCommand { get; set; }
        public ReactiveCommand<RewardsScreenOffersMode, Unit> ChangeRewardsOfferModeCommand { get; set; }
        #endregion

        #region Args
        /// <summary>
        /// Its State is set to Valid or Invalid by the RewardsNumber subscription in the
        /// constructor.
        /// </summary>
        public ValidationRule RewardsValidation = new()
        {
            Description = "This doesn't look like a valid rewards number!"
        };
        #endregion

        /// <summary>
        /// When true, the next OnNavigatedTo clears it and skips the reload from cache.
        /// </summary>
        public bool navigatedToDialog = false;

        public MyRewardsViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IRewardsService> rewardsService,
            Lazy<IDialogService> dialogService,
            Lazy<IMobileDialogService> mobileDialogService,
            Lazy<IUserService> userService,
            Lazy<IOfferService> offerServiceFactory
        ) : base(loggerFactory, navigationServiceFactory)
        {
            _rewardsService = rewardsService;
            _dialogService = dialogService;
            _mobileDialogService = mobileDialogService;
            _userService = userService;
            _offerServiceFactory = offerServiceFactory;

            LinkRewardsNumberCommand = CreateCommand(LinkRewardsNumber);
            ChangeRewardsNumberCommand = CreateCommand(_ => NavigationService.NavigateAsync("RewardsChangeNumberPage"));

            VerifyCodeCommand = CreateCommand(VerifyCode);
            // Resend is disabled while a verification is running, so a new code cannot be
            // requested in the middle of checking the current one.
            ResendCodeCommand = CreateCommand(ResendCode, VerifyCodeCommand.IsExecuting.Select(x => !x));
            
            // The card dialog is built from RewardsNumber at the moment the command runs, so it
            // shows the number currently held.
            ViewRewardsCardCommand = CreateCommand(@async => MobileDialogService.DisplayCustom<RewardsCardDialogView>(new RewardsCardViewModel(RewardsNumber, NavigationService)));
            ViewRewardsOfferCommand = CreateCommand<RewardsOfferViewModel>(ShowOfferDetails);
            ChangeRewardsOfferModeCommand = CreateCommand<RewardsScreenOffersMode>(ChangeRewardsOfferMode);
            
            // Handle validation of a newly typed rewards number
            this.WhenAnyValue(x => x.RewardsNumber)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => !_rewardsRegexValidator.Value.IsMatch(x))
                .Do(x => CanLinkRewardsNumber = !x)
                .ThrottleToUI(x => x ? TimeSpan.FromSeconds(0.75) : TimeSpan.Zero)
                .Subscribe(x => RewardsValidation.State = x ? ValidationState.Invalid : ValidationState.Valid);

            // Any edit of the code clears the message, which in turn lets the next rule turn
            // CanTryVerifyRewardsCode back on.
            this.WhenAnyValue(x => x.VerificationCode)
                .Subscribe(_ => VerificationCodeMessage = null);

            // With code "AB12CD" and no message the result is true. Once any message is set,
            // including the resend notice, it is false until the code is edited again.
            this.WhenAnyValue(x => x.VerificationCode, x => x.VerificationCodeMessage,
                (code, error) => error == null && code?.Length == 6)
                .Subscribe(x => CanTryVerifyRewardsCode = x);
            
            // Setup event handlers (rather then ContinueWith for exception safety)
            this.WhenAnyValue(x => x.Data)
                .WhereNotNull()
                .SelectMany(async data =>
                {
                    try
                    {
                        return await OnNewData(data!);
                    }
                    catch (Exception)
                    {
                        return Unit.Default;
                    }
                })
                .Subscribe()
                .DisposeWith(Disposables);
        }

        // Wrapper to get intellisense
        public Task ChangeRewardsOfferMode(RewardsScreenOffersMode newMode, CancellationToken cancel = default)
        {
            // Goes through the OffersMode setter so that the dependent list and count
            // notifications fire.
            OffersMode = newMode;
            return Task.CompletedTask;
        }

        public Task ShowOfferDetails(RewardsOfferViewModel vm, CancellationToken cancel = default)
        {
            return MobileDialogService.DisplayCustom<RewardsOfferDialogView>(vm);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // The null-forgiving operators assume a cached profile with Metadata exists; the name
            // is given name and surname joined by one space.
            var userProfile = (await UserService.GetCachedUserProfile())!;
            UserName = userProfile.Metadata!.GivenName + " " + userProfile.Metadata.Surname;
        }

        private async Task<Unit> OnNewData(CustomerLoyaltyProgramDTO data)
        {
            // For an unverified account, a "pending" state asks for the emailed or texted code;
            // any other state asks the user to enter their card number.
            if (!data.Verified)
            {
                Mode = RewardsScreenMode.NotSetup;
                SetupMode = data.VerifiedState == "pending"
                    ? RewardScreenSetupMode.EnterVerificationCode
                    : RewardScreenSetupMode.SetNumberForMultipleMatch;
            }
            else
            {
                // For a verified account, the current Mode is kept unless it is NotSetup, which
                // moves to Offers. For example, a user already on another mode stays there after a
                // refresh.
                Mode = Mode == RewardsScreenMode.NotSetup ? RewardsScreenMode.Offers : Mode;
                RewardsNumber = data.MembershipNumber;
                RewardsDollars = data.DollarAmount;
                RewardsPoints = data.PointsAmount;
                // Offers are loaded before CurrentRewardsNumber is set, so that property changes
                // only after the offer request completes.
                await FetchOffers();
            }

            // Set in both branches, so the verification heading shows the number even when the
            // account is still unverified.
            CurrentRewardsNumber = data.MembershipNumber;
            return Unit.Default;
        }

        public bool firstNavigation = true;
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            // No need to reload on first load
            if (firstNavigation)
            {
                firstNavigation = false;
                return;
            }

            // No need to reload if just dialog
            if (navigatedToDialog)
            {
                navigatedToDialog = false;
                return;
            }
            
            // Fetch from storage and add to observable (but do not fetch from server as already have loaded data just want to grab from storage if needed)
            var storedData = await RewardsService.GetCachedRewardsSummary();
            Data = storedData?.RewardsSummary;
        }

        protected override async Task<CustomerLoyaltyProgramDTO?> GetFromCache()
        {
            // No cached copy is ever supplied here, so state comes only from Fetch or, on later
            // appearances, from the cached summary in OnNavigatedTo.
            return null;
        }
        
        protected override async Task<CustomerLoyaltyProgramDTO?> Fetch(CancellationToken arg)
        {
            try
            {
                // History failures are swallowed and Transactions keeps its previous value; an
                // unparseable date also throws inside the query and lands in the same catch.
                var txResponse = await RewardsService.FetchRewardsTransactionHistory(new GetRewardsTransactionHistoryRequestDTO(), arg);
                // Each date is parsed with DateTime.Parse and truncated to the first of its month.
                // Transactions on the 2nd and 14th of one month form one group keyed by that
                // month's 1st, and one from the next month forms a second group. Groups follow the
                // order in which each month first appears.
                Transactions = (txResponse?.Transactions ?? new List<LoyaltyOneApiTransactionDTO>())
                    .Select(x => (x.Date, x))
                    .Select(x => (DateTime: LocalDate.FromDateTime(DateTime.Parse(x.Date)), tr: x.Item2))
                    .Select(x => (DateTime: new LocalDate(x.DateTime.Year, x.DateTime.Month, 1), tr: x.tr))
                    .GroupBy(x => x.DateTime, x => x.tr)
                    .Select(x => new GroupedTransactionList(x.ToList()) { Month = x.Key })
                    .ToList();
            }
            catch (Exception)
            {
                // ignored
            }
            
            try
            {
                var contactResponse = await RewardsService.GetRewardsVerificationContact(new GetRewardsVerificationContactRequestDTO(), arg);
                // A null result or a failure falls back to generic wording, so the verification
                // text is never left blank.
                VerificationContact = contactResponse?.Result ?? "the email address or mobile number associated with your Rewards card";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to get verification contact");
                VerificationContact = "the email address or mobile number associated with your Rewards card";
            }
            
            // Unlike the two calls above, a failure here is not caught and reaches the caller;
            // VerifyCode catches it.
            var x = await RewardsService.FetchRewardsSummary(new GetRewardsSummaryRequestDTO(), arg);
            return x?.RewardsSummary;
        }

        public async Task FetchOffers()
        {
            try
            {
                // The list is cleared first so bound views show nothing while loading. If the
                // request fails it stays null, but the counts keep their old values.
                OffersForYou = null;
                // Uses a default token, so this request is not cancelled together with the fetch
                // that triggered it.
                var response = await OfferService.GetOffers(new(), default);
                ProcessOffers(response?.Offers);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Request for offers failed");
            }
        }
        
        /// <summary>
        /// Only "unset" and "activated" offers are kept. Interactive ones go to OffersForYou, its
        /// activated subset to ActivatedOffers, and non-interactive ones to NonInteractiveOffers.
        /// Example: 3 interactive unset, 1 interactive activated, 2 non-interactive unset and 1 in
        /// another state give ForYou 4, Activated 1, NonInteractive 2 and AllOffersCount 6.
        /// </summary>
        private void ProcessOffers(List<CustomerOfferDTO>? offers)
        {
            _allOffers = offers;

            OffersForYou = _allOffers
                ?.Where(o => o.IsInteractive)
                .Where(o => o.State is ("unset" or "activated")) 
                .Select(o => new RewardsOfferViewModel(Logger, NavigationService, OfferService, o, OnOfferUpdated))
                .ToList();
            ActivatedOffers = OffersForYou?.Where(vm => vm.Offer.State is "activated").ToList();

            NonInteractiveOffers = _allOffers
                ?.Where(o => !o.IsInteractive && o.State is ("unset" or "activated"))
                .Select(o => new RewardsOfferViewModel(Logger, NavigationService, OfferService, o, OnOfferUpdated))
                .ToList();
            
            OffersJustForYouCount = OffersForYou?.Count ?? 0;
            // If either list is null the sum is null and the count becomes 0; a null offers list
            // makes all three lists null and all counts 0.
            AllOffersCount = (OffersForYou?.Count + NonInteractiveOffers?.Count) ?? 0;
            ActivatedOffersCount = ActivatedOffers?.Count ?? 0;
        }

        /// <summary>
        /// Matches by Identifier and ignores updates for unknown offers. After the replacement,
        /// every list is rebuilt with new offer view models, not only the one that changed.
        /// </summary>
        private void OnOfferUpdated(CustomerOfferDTO offer)
        {
            var existing = _allOffers?.FirstOrDefault(o => o.Identifier == offer.Identifier);
            if (existing is not null)
            {
                _allOffers!.Replace(existing, offer);
                ProcessOffers(_allOffers);
            }
        }

        private async Task SendCode(CancellationToken ct)
        {
            await RewardsService.RequestLoyaltyAccountConfirmation(new RequestLoyaltyAccountConfirmationRequestDTO(),
                ct);
            // The error flag is cleared only after the request succeeds.
            VerificationMessageIsError = false;
        }

        private async Task ResendCode(CancellationToken ct)
        {
            // Debounce as this also shows errors
            if (SecondsUntilCanResendCode > 0) return;
            VerificationCodeMessage = null;

            try
            {
                await SendCode(ct);
                StartResendTimer();

                VerificationCodeMessage = "A new verification code has been sent";
                // The refresh runs after the success message is set, so a refresh failure replaces
                // that message with the generic error from the catch.
                await FetchCommand.Execute();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to resend verification code");
                VerificationCodeMessage = "An unknown error occurred. Please try again later";
            }
        }
        
        private void StartResendTimer()
        {
            // Interval emits 0 to 59, one value per second, and these are mapped to 59 down to 0,
            // so the count reaches zero 60 seconds after the resend. Each call adds another
            // subscription that is disposed with the view model.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Take(60)
                .Select(x => 59 - x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => SecondsUntilCanResendCode = (int)x)
                .DisposeWith(Disposables);
        }

        private async Task VerifyCode(CancellationToken ct)
        {
            // Repeats the command's own rule, six characters and no message, so direct calls obey
            // it too.
            if (!CanTryVerifyRewardsCode)
                return;
            
            VerificationCodeMessage = null;

            try
            {
                await RewardsService.ConfirmLoyaltyAccount(new BraraRen.DTO.Rewards.ConfirmLoyaltyAccountRequestDTO()
                {
                    Token = VerificationCode
                }, ct);

                // Calls Fetch directly, which also refreshes transactions and the contact text,
                // and checks Verified on the result before anything on screen changes.
                var data = await Fetch(ct);
                if (data?.Verified != true)
                {
                    VerificationMessageIsError = true;
                    VerificationCodeMessage =
                        "Something went wrong while verifying this code, please try again or request a new code.";
                    return;
                }

                // Applies the summary directly without assigning Data, so the mode switches to
                // Offers without waiting on the Data subscription.
                await OnNewData(data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to verify code");
                VerificationCodeMessage =
                    "Something went wrong while verifying this code, please try again or request a new code.";
            }
        }
        
        private async Task LinkRewardsNumber(CancellationToken ct)
        {
            // Relies on the regex result set by the RewardsNumber subscription, so an unvalidated
            // number is never sent.
            if (!CanLinkRewardsNumber)
                return;

            try
            {
                await RewardsService.LinkLoyaltyAccount(new()
                {
                    RewardsNumber = RewardsNumber
                }, ct);
                
                // Refreshes after linking, so the returned summary decides the next setup step,
                // for example code entry when its state is "pending".
                await FetchCommand.Execute();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to change rewards code");
                VerificationCodeMessage =
                    "Something went wrong while changing this code, please try again or request a new code.";
            }
        }
        
        #region Utility
        /// <summary>
        /// Returns the heading and body text for a setup step. The switch has no default arm, so
        /// any other RewardScreenSetupMode value throws a SwitchExpressionException.
        /// </summary>
        public (string, string) TextForMode(RewardScreenSetupMode mode) => mode switch
        {
            RewardScreenSetupMode.SetNumberForMultipleMatch => ("Sorry we were unable to match you to your Rewards account.", "Please enter your card number so we can better match you to your Rewards account."),
            RewardScreenSetupMode.EnterVerificationCode => ("Verify your Rewards account\r\n" + CurrentRewardsNumber, $"For your security, we sent a verification code to\r\n{VerificationContact}."),
        };
        #endregion
    }
}
