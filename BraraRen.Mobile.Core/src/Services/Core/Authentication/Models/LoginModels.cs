/*
 * Sign-in records: an empty request, a response with success, outcome kind and navigation
 * override, and an outcome with auth data or error.
 */
using BraraRen.DTO.Navigation;
using BraraRen.DTO.User;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.Models
{
    public record LoginRequest
    {
        
    }

    public record LoginResponse(bool Successful, ContinueExternalAuthenticationOutcomeKind Kind = default, NavigationRequestDTO? OverrideNavigationRequest = null)
    {
    }
    
    public record LoginOutcome(bool Success, AuthData? Data = null, string? Error = null);
}
