/*
 * Reports whether account creation succeeded, along with an optional profile, a navigation
 * override and an error.
 */
using BraraRen.DTO.Base;
using BraraRen.DTO.Navigation;
using BraraRen.DTO.User;

namespace BraraRen.DTO.Account
{
    public enum CreateAccountOutcome
    {
        Created,
        Errored,

        // The names the app uses for the same outcomes.
        Success = Created,
        Error = Errored
    }

    public class CreateAccountResponseDTO
    {
        public CreateAccountOutcome Outcome { get; set; }

        public UserProfileDTO? UserProfile { get; set; }

        public NavigationRequestDTO? OverrideNavigationRequest { get; set; }

        public ErrorDTO? Error { get; set; }
    }
}
