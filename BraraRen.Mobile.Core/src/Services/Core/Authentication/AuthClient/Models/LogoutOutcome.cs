/*
 * Result kinds of a logout attempt, with Success as the zero value.
 */
namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models
{
    public enum LogoutOutcome
    {
        Success,
        Cancelled,
        Errored
    }
}
