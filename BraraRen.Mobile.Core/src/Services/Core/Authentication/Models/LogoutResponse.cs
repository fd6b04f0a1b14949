/*
 * Result of a logout, carrying only a success flag.
 */
namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public record LogoutResponse(bool Success)
    {
        
    }
}
