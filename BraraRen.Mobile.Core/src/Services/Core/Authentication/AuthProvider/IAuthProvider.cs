/*
 * Declares the contract for signing in and out: Login turns a LoginConfig into an
 * AuthenticationResult, while Logout completes with no result.
 */
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthProvider
{
    /// <summary>
    /// Wraps OIDC sign-in and sign-out; both accept cancellation.
    /// </summary>
    public interface IAuthProvider
    {
        /// <summary>
        /// Omitting the token passes default, so the call cannot be cancelled.
        /// </summary>
        Task<AuthenticationResult> Login(LoginConfig config, CancellationToken canceller = default);
        Task Logout(CancellationToken canceller = default);
    }
}
