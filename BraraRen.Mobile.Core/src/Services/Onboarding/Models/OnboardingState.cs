/*
 * Holds onboarding progress as a checklist of item states, along with the account details gathered
 * so far, and works out completion and the next pending item from that checklist.
 */
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using System.Collections.Generic;
using System.Linq;

namespace BraraRen.Mobile.Core.Services.Onboarding.Models
{
    public class OnboardingState
    {
        /// <summary>
        /// True for an empty checklist, because All succeeds when there are no values.
        /// </summary>
        public bool Complete => this.Checklist.Values.All(x => x == OnboardingItemState.Completed || x == OnboardingItemState.Skipped);

        public ContinueExternalAuthenticationOutcomeKind AccountStatus { get; set; }
        public MobileUserStatus MobileStatus { get; set; }
        /// <summary>
        /// The first pending entry in dictionary enumeration order, or null once every item is
        /// Completed or Skipped.
        /// </summary>
        public string NextItem => this.Checklist.FirstOrDefault(x => !(x.Value == OnboardingItemState.Completed || x.Value == OnboardingItemState.Skipped)).Key;
        public string AMR { get; set; }

        public Dictionary<string, OnboardingItemState> Checklist { get; set; } = new();
        public CreateAccountRegistrationDetailsDTO RegistrationDetails { get; set; } = new();
        public CreateAccountPreferencesDTO RegistrationPreferences { get; set; } = new();
    }
}
