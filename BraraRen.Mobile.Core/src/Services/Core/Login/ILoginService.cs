/*
 * Declares the login and logout operations; both accept an optional cancellation token.
 */
using BraraRen.Mobile.Core.Services.Core.Login.Models;

namespace BraraRen.Mobile.Core.Services.Core.Login;

public interface ILoginService
{
    Task<LoginResponse> Login(LoginRequest request, CancellationToken cancellationToken = default);
    Task<LogOutResponse> LogOut(LogOutRequest request, CancellationToken cancellationToken = default);
}
