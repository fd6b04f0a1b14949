/*
 * Holds the string keys that name onboarding checklist items. OnboardingService sets their order
 * in the checklist, not this class.
 */
namespace BraraRen.Mobile.Core.Services.Onboarding.Models
{
    public class OnboardingItem
    {
        public const string Welcome = "welcome";
        public const string PersonalDetails = "personal-details";
        public const string GenericsPreference = "generics-pref";
        public const string Store = "store-selection";
        /// <summary>
        /// Saved checklists are keyed by these values, so changing one would stop it matching
        /// states that were stored earlier.
        /// </summary>
        public const string CalledCreateAccount = "created-account";
        public const string SetPin = "set-pin";
        public const string EnableNotifications = "enable-notifications";
        public const string SetPasskey = "set-passkey";
    }
}
