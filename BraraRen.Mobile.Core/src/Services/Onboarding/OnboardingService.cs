/*
 * Builds and saves the onboarding checklist that follows an external sign-in response.
 * PrepareOnboardingStateForAuthenticationResponse turns the response into an OnboardingState,
 * saves it through SetOnboardingState and returns it. SetOnboardingState writes the whole state to
 * the cache and a separate completion flag to secure storage, and GetOnboardingState reads the
 * cached state back. Only the CreateAccount and RedirectLogin outcomes are handled.
 */
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Onboarding
{
    public class OnboardingService
        : ServiceBase<OnboardingService>
        , IOnboardingService
    {
        /// <summary>
        /// The cache and secure storage are Lazy and are resolved on first use through these
        /// properties.
        /// </summary>
        private readonly Lazy<ICache> _cacheFactory;
        public ICache Cache => _cacheFactory.Value;

        private readonly Lazy<Xamarin.Essentials.Interfaces.ISecureStorage> _secureStorageFactory;
        public Xamarin.Essentials.Interfaces.ISecureStorage SecureStorage => _secureStorageFactory.Value;

        public OnboardingService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<Xamarin.Essentials.Interfaces.ISecureStorage> secureStorageFactory
        ) : base(loggerFactory)
        {
            this._cacheFactory = cacheFactory;
            this._secureStorageFactory = secureStorageFactory;
        }
                
        //
        // CACHE
        //

        public static class CacheKey
        {
            /// <summary>
            /// Cache key for the full OnboardingState object.
            /// </summary>
            public const string ForOnboardingState = "user.onboarding.state";
            /// <summary>
            /// Holds only the boolean Complete value, kept in secure storage apart from the full
            /// state.
            /// </summary>
            public const string ForOnboardingCompleteStatus = "user.onboarding.completed";
        }

        //
        // ONBOARDING STATE
        //

        public async Task SetOnboardingState(OnboardingState state)
        {
            // The cache write comes first, so if it throws, the completion flag below is not
            // updated.
            await Cache.Insert(
                key: CacheKey.ForOnboardingState,
                obj: state
            );
            // Complete is evaluated at save time, so later edits to the state object do not change
            // the stored flag until the state is saved again.
            await SecureStorage.Set(key: CacheKey.ForOnboardingCompleteStatus, obj: state.Complete);
        }
        /// <summary>
        /// Yields null when no state has been cached, even though the return type is not nullable.
        /// </summary>
        public Task<OnboardingState> GetOnboardingState() => Cache.GetOrDefault<OnboardingState?>(CacheKey.ForOnboardingState, null);

        //
        // ONBOARDING STATE HELPERS
        //

        public async Task<OnboardingState> PrepareOnboardingStateForAuthenticationResponse(
            ContinueExternalAuthenticationResponseDTO outcome
        )
        {
            // The state is saved before it is returned, so a later GetOnboardingState gives back
            // the same checklist.
            var state = GetOnboardingStateForAuthenticationResponseInternal(outcome);

            await this.SetOnboardingState(state);

            return state;
        }

        /// <summary>
        /// In both handled cases it copies the name and email from the profile into
        /// RegistrationDetails and keeps the AMR value on the state.
        /// </summary>
        private OnboardingState GetOnboardingStateForAuthenticationResponseInternal(
            ContinueExternalAuthenticationResponseDTO outcome
        )
        {
            // Any outcome kind other than the two below throws before anything is saved.
            switch (outcome.OutcomeKind)
            {
                // Example: an AMR of "pwd", no preferences and one primary store give Completed
                // for SetPasskey, Store and CalledCreateAccount. Welcome, PersonalDetails,
                // GenericsPreference, SetPin and EnableNotifications stay Incomplete.
                case ContinueExternalAuthenticationOutcomeKind.CreateAccount:
                    // PersonalDetails and GenericsPreference use the same test, so they always end
                    // up with the same state. Each is Completed only when the preference is
                    // present and was chosen (not NotSelected).
                    return new OnboardingState()
                    {
                        AccountStatus = outcome.OutcomeKind,
                        MobileStatus = outcome.MobileUserStatus,
                        Checklist = this.GetDefaultChecklist(new Dictionary<string, OnboardingItemState>()
                        {
                            [OnboardingItem.SetPasskey] = (outcome.AMR switch
                            {
                                "siwa" or "pwd" => OnboardingItemState.Completed,
                                _ => OnboardingItemState.Incomplete
                            }),
                            [OnboardingItem.PersonalDetails] = (
                                outcome.UserProfile.Preferences == null
                                    || !outcome.UserProfile.Preferences.GenericMedicationPreference.HasValue
                                    || outcome.UserProfile.Preferences.GenericMedicationPreference.Value == GenericMedicationsPreference.NotSelected
                                    ? OnboardingItemState.Incomplete
                                    : OnboardingItemState.Completed
                            ),
                            [OnboardingItem.GenericsPreference] = (
                                outcome.UserProfile.Preferences == null
                                    || !outcome.UserProfile.Preferences.GenericMedicationPreference.HasValue
                                    || outcome.UserProfile.Preferences.GenericMedicationPreference.Value == GenericMedicationsPreference.NotSelected
                                    ? OnboardingItemState.Incomplete
                                    : OnboardingItemState.Completed
                            ),
                            [OnboardingItem.Store] = (
                                outcome.UserProfile.Stores != null
                                    && outcome.UserProfile.Stores.Any(x => x.Primary == true)
                                    ? OnboardingItemState.Completed
                                    : OnboardingItemState.Incomplete
                            ),
                            [OnboardingItem.CalledCreateAccount] = OnboardingItemState.Completed,
                        }),
                        RegistrationDetails = new()
                        {
                            GivenName = outcome.UserProfile.Metadata.GivenName,
                            Surname = outcome.UserProfile.Metadata.Surname,
                            ContactEmail = outcome.UserProfile.Email,
                        },
                        AMR = outcome.AMR
                    };
                // Only SetPasskey is overridden here, so every other item, CalledCreateAccount
                // included, starts Incomplete. As in the CreateAccount case, an AMR of "siwa" or
                // "pwd" marks SetPasskey Completed, and any other value leaves it Incomplete.
                case ContinueExternalAuthenticationOutcomeKind.RedirectLogin:
                    return new OnboardingState()
                    {
                        AccountStatus = outcome.OutcomeKind,
                        MobileStatus = outcome.MobileUserStatus,
                        Checklist = this.GetDefaultChecklist(new()
                        {
                            [OnboardingItem.SetPasskey] = (outcome.AMR switch
                            {
                                "siwa" or "pwd" => OnboardingItemState.Completed,
                                _ => OnboardingItemState.Incomplete
                            })
                        }),
                        RegistrationDetails = new()
                        {
                            GivenName = outcome.UserProfile.Metadata.GivenName,
                            Surname = outcome.UserProfile.Metadata.Surname,
                            ContactEmail = outcome.UserProfile.Email,
                        },
                        AMR = outcome.AMR
                    };
                // Throws ArgumentException with no message and no parameter name.
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Always returns all eight items. Neither caller overrides Welcome, so a state that has
        /// just been prepared is never Complete.
        /// </summary>
        private Dictionary<string, OnboardingItemState> GetDefaultChecklist(
            Dictionary<string, OnboardingItemState>? overrides = null
        )
        {
            // The items come from this fixed array, so override keys that are not in it are
            // ignored, and a null overrides argument leaves every item Incomplete.
            return new string[] {
                            OnboardingItem.Welcome,
                            OnboardingItem.SetPasskey,
                            OnboardingItem.PersonalDetails,
                            OnboardingItem.GenericsPreference,
                            OnboardingItem.Store,
                            OnboardingItem.CalledCreateAccount,
                            OnboardingItem.SetPin,
                            OnboardingItem.EnableNotifications,
                        }.ToDictionary(
                            x => x,
                            x => (overrides ?? new Dictionary<string, OnboardingItemState>()).TryGetValue(x, out var inner) ? inner : OnboardingItemState.Incomplete
                        );
        }

    }
}
