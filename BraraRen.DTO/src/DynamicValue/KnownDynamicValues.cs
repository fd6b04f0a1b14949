/*
 * Key names for the dynamic values map. Each constant uses nameof, so its string value equals its
 * own identifier, and renaming a constant also changes the key string it stands for.
 */
namespace BraraRen.DTO.DynamicValue
{
    public class KnownDynamicValues
    {
        public const string PrivacyPolicyUrl = nameof(PrivacyPolicyUrl);
        public const string TermsOfUseUrl = nameof(TermsOfUseUrl);
        public const string BookingsLandingUrl = nameof(BookingsLandingUrl);
        public const string BookingsCompletedRegex = nameof(BookingsCompletedRegex);
        public const string BookingsRemoveBraraRenSignupCTASelector = nameof(BookingsRemoveBraraRenSignupCTASelector);
        public const string PhotoScriptInstructions = nameof(PhotoScriptInstructions);
        public const string PhotoScriptSubInstructions = nameof(PhotoScriptSubInstructions);
    }
}
