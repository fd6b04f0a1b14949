namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;

/// <summary>
/// Defines an authentication client.
/// </summary>
public interface IAuthClient
{
    /// <summary>
    /// Logs out.
    /// </summary>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>A task which completes when the logout operation is finished.</returns>
    Task Logout(CancellationToken canceller);

    /// <summary>
    /// Tries to log in.
    /// </summary>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The login outcome.</returns>
    Task<LoginOutcome> Login(CancellationToken canceller);
}
