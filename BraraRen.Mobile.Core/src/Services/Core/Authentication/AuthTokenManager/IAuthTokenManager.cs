namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;

using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;

/// <summary>
/// Manages an authentication token.
/// </summary>
public interface IAuthTokenManager
{
    #region Long Lived Token

    /// <summary>
    /// Returns whether there is an auth token.
    /// </summary>
    /// <param name="allowExpired">Whether an expired token should be considered present.</param>
    /// <returns>A task which can be awaited to determine whether there is an auth token.</returns>
    Task<bool> HasAuthToken(bool allowExpired);

    /// <summary>
    /// Invalidates an auth token.
    /// </summary>
    /// <returns>A task which completes when the token is invalidated..</returns>
    Task InvalidateAuthToken();

    /// <summary>
    /// Gets an auth token.
    /// </summary>
    /// <param name="canceller">A token for cancelling a task.</param>
    /// <returns>A task which can be awaited to obtain the token.</returns>
    Task<AuthToken?> GetAuthToken(CancellationToken canceller);

    /// <summary>
    /// Sets an auth token.
    /// </summary>
    /// <param name="token">The token to set.</param>
    /// <param name="canceller">A token for cancelling.</param>
    Task SetAuthToken(AuthToken token, CancellationToken canceller = default);

    #endregion

    #region Temporary Auth Token

    /// <summary>
    /// Invalidates a temporary auth token.
    /// </summary>
    /// <returns>A task which completes when the token is invalidated..</returns>
    Task InvalidateTemporaryAuthToken();

    /// <summary>
    /// Gets a temporary auth token.
    /// </summary>
    /// <param name="canceller">A token for cancelling a task.</param>
    /// <returns>A task which can be awaited to obtain the token.</returns>
    Task<AuthToken?> GetTemporaryAuthToken(CancellationToken canceller);

    /// <summary>
    /// Sets a temporary auth token.
    /// </summary>
    /// <param name="token">The token to set.</param>
    /// <param name="canceller">A token for cancelling.</param>
    Task SetTemporaryAuthToken(AuthToken token, CancellationToken canceller = default);
    #endregion

    #region Auth Data
    /// <summary>
    /// Gets authentication data.
    /// </summary>
    /// <param name="canceller">A token for cancelling a task.</param>
    /// <returns>A task which can be awaited to obtain auth data.</returns>
    ValueTask<AuthData?> GetAuthData(CancellationToken canceller);

    /// <summary>
    /// Determines whether authentication data exists.
    /// </summary>
    /// <returns>A task which can be awaited to check for auth data.</returns>
    ValueTask<bool> HasAuthData(CancellationToken canceller = default);

    /// <summary>
    /// Invalidates auth data.
    /// </summary>
    /// <param name="canceller">A token for cancelling.</param>
    ValueTask InvalidateAuthData(CancellationToken canceller);

    /// <summary>
    /// Sets auth data.
    /// </summary>
    /// <param name="key">The auth data.</param>
    /// <param name="canceller">A token for cancelling.</param>
    ValueTask SetAuthData(AuthData key, CancellationToken canceller);
    #endregion
}
