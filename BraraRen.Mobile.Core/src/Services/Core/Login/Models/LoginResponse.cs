/*
 * Reports login success; omitted arguments leave Kind as None and no override navigation request.
 */
using BraraRen.DTO.Navigation;
using BraraRen.DTO.User;

namespace BraraRen.Mobile.Core.Services.Core.Login.Models;

public record LoginResponse(
    bool Successful,
    ContinueExternalAuthenticationOutcomeKind Kind = ContinueExternalAuthenticationOutcomeKind.None,
    NavigationRequestDTO? OverrideNavigationRequest = null);
