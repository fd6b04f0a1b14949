namespace BraraRen.Mobile.Core.Services.Core.Authentication;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;

/// <summary>
/// Describes an authentication service.
/// </summary>
public interface IAuthenticationService
{
    /// <summary>
    /// Determines whether there is a valid login token.
    /// </summary>
    /// <param name="allowExpired">Whether to consider expired tokens.</param>
    /// <returns>Whether the client has a valid authentication token.</returns>
    Task<bool> IsLoggedIn(bool allowExpired = false);

    /// <summary>
    /// Logs in.
    /// </summary>
    /// <param name="request">The login identification parameters.</param>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The login status.</returns>
    Task<LoginResponse> Login(LoginRequest request, CancellationToken canceller = default);

    /// <summary>
    /// Logs out.
    /// </summary>
    /// <param name="request">The logout request.</param>
    /// <param name="canceller">A token for cancelling.</param>
    Task<LogoutResponse> Logout(LogoutRequest request, CancellationToken canceller = default);

    /// <summary>
    /// Resets all caches, store items, keep service related info etc. Logging out also does a stored service
    /// rotation. Reset just clears the data.
    /// </summary>
    /// <param name="canceller">A token for cancelling.</param>
    ValueTask Reset(CancellationToken canceller = default);

    /// <summary>
    /// Rotates the public and private key.
    /// </summary>
    /// <param name="force">Whether to force rotation regardless of the lifetime service state.</param>
    /// <param name="canceller">A token for cancelling.</param>
    Task RotateKey(bool force, CancellationToken canceller = default);
}
