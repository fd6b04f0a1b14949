/*
 * Holds the personal, contact and consent fields that a new account is registered with.
 */
using BraraRen.DTO.User;
using NodaTime;

namespace BraraRen.DTO.Account
{
    public class CreateAccountRegistrationDetailsDTO
    {
        /// <summary>
        /// The non-nullable strings start as null! and stay null unless a value is assigned.
        /// </summary>
        public string GivenName { get; set; } = null!;
        public string Surname { get; set; } = null!;

        /// <summary>
        /// Defaults to Unset, the enum's zero value, when no gender is sent.
        /// </summary>
        public Gender Gender { get; set; } = Gender.Unset;
        public LocalDate? DateOfBirth { get; set; }

        public string LoyaltyMemberNumber { get; set; } = null!;

        public string MobileNumber { get; set; } = null!;

        public string? ContactEmail { get; set; } = null;
        public string? PrimaryStoreIdentifier { get; set; } = null;

        public string? EnrolmentToken { get; set; } = null;

        public bool AcceptsTerms { get; set; }
        public bool ConsentsToRewardsPlusMarketing { get; set; }
    }
}
