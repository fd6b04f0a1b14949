/*
 * Drives the onboarding flow as a scene runner whose steps come from a persisted OnboardingState
 * checklist. On navigation the state is loaded from the onboarding service, and any stashed go
 * codes are folded into it; only a new navigation starts the run. Each step's item is built from
 * the state's NextItem key. Its response marks that key Completed and saves the whole state, so
 * the next item follows from the updated checklist. Back and skip rewrite checklist entries the
 * same way, and when the run completes the user is routed to the launch destination.
 */
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.CreateAccount;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.EnableNotifications;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.GenericsPreference;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.RegistrationDetails;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPasskey;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SetPin;
using BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.Welcome;
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Items.ContentView;
using BraraRen.Mobile.Core.Screens.Scene.Items.Freetext;
using BraraRen.Mobile.Core.Services.Core.DebugContent;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using BraraRen.Mobile.Core.Services.Core.GoCodeService;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Onboarding;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using BraraRen.Mobile.Core.Services.User;
using BraraRen.Mobile.Core.Extensions;
using Prism.Navigation;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.DTO.User;

#nullable enable
namespace BraraRen.Mobile.Core.Screens.Onboarding
{
    /// <summary>
    /// Onboarding state is one shared object: it is loaded on each navigation, handed by reference
    /// to each step's view model, changed in place and saved whole by UpdateOnboardingState.
    /// </summary>
    public class OnboardingViewModel : SceneRunnerViewModel, IExposeDebugActions, IRequireGoCodeToBeStashed
    {
        /// <summary>
        /// Must be assigned before OnAllItemsCompleted runs; it is awaited there before navigating
        /// away, and the null! default would throw if left unset.
        /// </summary>
        public Func<Task> AnimateOut { get; set; } = null!;

        /// <summary>
        /// Services are held as Lazy wrappers and resolved on first access through the matching
        /// property.
        /// </summary>
        private readonly Lazy<IUserService> _userServiceFactory;
        protected IUserService UserService => _userServiceFactory.Value;

        private readonly Lazy<IOnboardingService> _onboardingServiceFactory;
        protected IOnboardingService OnboardingService => _onboardingServiceFactory.Value;

        private readonly Lazy<ILaunchRoutingService> _launchRoutingServiceFactory;
        protected ILaunchRoutingService LaunchRoutingService => _launchRoutingServiceFactory.Value;

        private readonly Lazy<IGoCodeService> _goCodeServiceFactory;
        protected IGoCodeService GoCodeService => _goCodeServiceFactory.Value;

        public OnboardingState OnboardingState { get; set; } = null!;

        public OnboardingViewModel(
            Lazy<ILogger> loggerFactory,
            Lazy<INavigationService> navigationServiceFactory,
            Lazy<IOnboardingService> onboardingServiceFactory,
            Lazy<ILaunchRoutingService> launchRoutingServiceFactory,
            Lazy<IUserService> userServiceFactory,
            Lazy<IGoCodeService> goCodeServiceFactory) : base(loggerFactory,
            navigationServiceFactory)
        {
            _onboardingServiceFactory = onboardingServiceFactory;
            _launchRoutingServiceFactory = launchRoutingServiceFactory;
            _userServiceFactory = userServiceFactory;
            _goCodeServiceFactory = goCodeServiceFactory;
            // Sets the runner mode and routes back handling to OnCustomBack, which moves the
            // checklist back one step.
            Mode = Scene.Models.SceneRunnerMode.JustInTime;
            CustomBackImplementation = true;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // State setup runs on every navigation, including returns to this page, and is awaited
            // before the mode check, so Run always sees the loaded state.
            await SetupOnboardingState();

            // only run the onboarding process the VERY first time it is navigated to. The NavigationMode indicates how and why
            // the page is being navigated to.
            if (parameters.GetNavigationMode() != NavigationMode.New) return;

            Run().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Loads the saved state, then takes the go codes stashed under "C" and "X"; each code
        /// found is written into the state and saved at once through UpdateOnboardingState.
        /// </summary>
        public async Task SetupOnboardingState()
        {
            OnboardingState = await OnboardingService.GetOnboardingState();

            var storeCode = GoCodeService.Take("C");
            if (storeCode != null)
            {
                await UpdateOnboardingState(s =>
                {
                    // A stashed store code replaces the store selection step: that step is marked
                    // Skipped, and the enrolment token becomes the code's string form followed by
                    // "?origin=" and its Origin.
                    s.Checklist["store-selection"] = OnboardingItemState.Skipped;

                    s.RegistrationDetails.EnrolmentToken = $"{storeCode}?origin={storeCode.Origin}";
                });
            }

            var loyaltyCode = GoCodeService.Take("X");
            if (loyaltyCode != null)
            {
                await UpdateOnboardingState(s =>
                {
                    // Only the Code value of this go code is kept, as the loyalty member number.
                    s.RegistrationDetails.LoyaltyMemberNumber = loyaltyCode.Code;
                });
            }
        }

        protected override async Task OnCustomBack()
        {
            try
            {
                var current = OnboardingState.NextItem;
                // The previous step is the key just before the current one in the checklist's key
                // order. For keys welcome, set-passkey and personal-details with current
                // personal-details, TakeWhile yields welcome and set-passkey, so set-passkey
                // becomes Incomplete again. If current is the first key, the sequence is empty and
                // Last throws, which the catch below logs. If current is null, every key is taken
                // and the last one is reopened.
                var previous = OnboardingState.Checklist.Keys.TakeWhile(x => x != current).Last();

                await UpdateOnboardingState(s => s.Checklist[previous] = OnboardingItemState.Incomplete);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to go back");
            }
        }

        protected override async Task OnSkip()
        {
            try
            {
                // The step being skipped is the state's NextItem; when it is null nothing is
                // marked, but the state is still saved.
                var current = OnboardingState.NextItem;
                await UpdateOnboardingState(s =>
                {
                    if (current != null)
                        s.Checklist[current] = OnboardingItemState.Skipped;
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred when attempting to skip");
            }
        }

        /// <summary>
        /// Maps the NextItem key to a scene item; each item's SetResponse marks its own key
        /// Completed and saves, which moves NextItem on. Step view models receive the live
        /// OnboardingState. The store step also gets a callback that writes the chosen identifier
        /// into RegistrationDetails without saving, so it is persisted on the next save. Store
        /// selection allows back only when the account needs a nickname and store. A null key
        /// returns null, and any unmatched key becomes a free text item titled with the key itself.
        /// </summary>
        public override async Task<SceneItemBase?> GetNextItem() => OnboardingState.NextItem switch
        {
            "welcome" => new WelcomeItem()
            {
                Config = OnboardingState,
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["welcome"] = OnboardingItemState.Completed),
            },

            "set-passkey" => new ContentViewItem
            {
                HeadingTitle = "Use a passkey",
                Subtitle = "Protect access to your account with a passkey.",
                Config = new ContentViewItemConfig(typeof(SetPasskeyContentView), typeof(SetPasskeyContentViewModel),
                    () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["set-passkey"] = OnboardingItemState.Completed),
                CanGoBack = true
            },
            
            "personal-details" => new ContentViewItem
            {
                HeadingTitle = "Confirm details",
                Subtitle = "Please confirm your details to complete your account setup.",
                Config = new ContentViewItemConfig(typeof(RegistrationDetailsContentView), typeof(RegistrationDetailsViewModel), () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["personal-details"] = OnboardingItemState.Completed),
            },

            "generics-pref" => new ContentViewItem
            {
                HeadingTitle = "Do you prefer generic brand products and/or medications?",
                Config = new ContentViewItemConfig(typeof(GenericsPreferenceContentView), typeof(GenericsPreferenceViewModel), () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["generics-pref"] = OnboardingItemState.Completed),
                BottomButtonText = "I'll decide later"
            },

            "store-selection" => new ContentViewItem
            {
                HeadingTitle = "Set your pharmacy",
                Subtitle = "Select your MelveNor Zalretor pharmacy. You can change this anytime",
                Config = new ContentViewItemConfig(typeof(SelectStoreContentView), typeof(SelectStoreContentViewModel), () => new object[] { OnboardingState, new Action<string>(x => { OnboardingState.RegistrationDetails.PrimaryStoreIdentifier = x; }) }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["store-selection"] = OnboardingItemState.Completed),
                BottomButtonText = "Continue",
                CanGoBack = OnboardingState.AccountStatus == ContinueExternalAuthenticationOutcomeKind.RequiresNicknameAndStore
            },

            "set-pin" => new ContentViewItem
            {
                HeadingTitle = "Set a PIN",
                Subtitle = "Please select a PIN to secure your app",
                Config = new ContentViewItemConfig(typeof(SetPinContentView), typeof(SetPinViewModel), () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["set-pin"] = OnboardingItemState.Completed),
                BottomButtonText = "Set PIN",
                CanGoBack = false
            },

            "enable-notifications" => new ContentViewItem
            {
                HeadingTitle = "Enable Notifications",
                Subtitle = "Don’t miss out on important information. Allow braraRen to send you notifications regarding medications, orders and other health-related messages.",
                Config = new ContentViewItemConfig(typeof(EnableNotificationsContentView), typeof(EnableNotificationsViewModel), () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["enable-notifications"] = OnboardingItemState.Completed),
                BottomButtonText = "Next",
                CanGoBack = false
            },

            "created-account" => new ContentViewItem
            {
                HeadingTitle = "Creating your account",
                Subtitle = "This could take a couple of seconds...",
                Config = new ContentViewItemConfig(typeof(CreateAccountContentView), typeof(CreateAccountViewModel), () => new object[] { OnboardingState }),
                SetResponse = _ => UpdateOnboardingState(x => x.Checklist["created-account"] = OnboardingItemState.Completed),
                ShowBottomPanel = false,
                BottomButtonText = "Next",
                CanGoBack = true,
            },

            null => null,

            var remaining => new FreeTextItem()
            {
                HeadingTitle = remaining,
                ShowBottomPanel = false
            },
        };

        public override async Task OnAllItemsCompleted()
        {
            // Feature sets are refreshed without awaiting, so completion does not wait on that
            // call.
            UserService.FetchNewFeatureSets().FireAndForgetSafeAsync();

            if (OnboardingState.AccountStatus == ContinueExternalAuthenticationOutcomeKind.Authenticated)
            {
                if (OnboardingState.MobileStatus == MobileUserStatus.RegisteredWithMe)
                {
                    // The chosen store is sent only for an authenticated account whose mobile
                    // status is RegisteredWithMe and which has a store identifier; the request is
                    // not awaited.
                    var storeId = OnboardingState.RegistrationDetails.PrimaryStoreIdentifier;
                    if (storeId != null)
                    {
                        UserService.SetPrimaryStore(new SetPrimaryStoreRequestDTO
                        {
                            StoreIdentifier = storeId
                        }, default).FireAndForgetSafeAsync();
                    }
                }
            }

            // The exit animation finishes before navigation, which asks the launch routing service
            // for a destination and navigates there with this view model's navigation service.
            await AnimateOut();
            await LaunchRoutingService.DetermineLaunchDestination(default).Navigate(NavigationService);
        }

        async Task UpdateOnboardingState(Action<OnboardingState> update)
        {
            // The update changes the in-memory state before saving, so the change stays in memory
            // even if SetOnboardingState throws.
            update(OnboardingState);
            await OnboardingService.SetOnboardingState(OnboardingState);
        }

        public override async Task OnItemResponse(SceneItemBase item, object response)
        {
            await base.OnItemResponse(item, response);
            // The empty update saves the state as it stands, persisting changes that the item's
            // view model made to the shared OnboardingState object.
            await UpdateOnboardingState(s =>
            {

            });
        }

        public async Task<List<MagicDebugActionBase>> GetDebugActions() => new()
        {
            new MagicDebugAction("Set rego details", () => UpdateOnboardingState(async s =>
            {
                s.RegistrationDetails.GivenName = "Test";
                s.RegistrationDetails.Surname = "User";
                s.RegistrationDetails.Gender = Gender.Undisclosed;
                s.RegistrationDetails.ContactEmail = "testuser@mail.example";
                s.RegistrationDetails.MobileNumber = "0412345678";
                s.RegistrationDetails.AcceptsTerms = true;
                s.RegistrationDetails.ConsentsToRewardsPlusMarketing = true;
            })),
        };
    }
}
