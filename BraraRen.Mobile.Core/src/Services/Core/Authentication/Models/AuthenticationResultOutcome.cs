/*
 * Authentication result kinds, separating failure in the pre-complete stage from other failures.
 */
namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public enum AuthenticationResultOutcome
    {
        Succeeded,
        Failed,
        FailedInPreComplete,
    }
}
