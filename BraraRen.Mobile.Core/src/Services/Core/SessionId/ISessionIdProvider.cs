namespace BraraRen.Mobile.Core.Services.Core.SessionId;

using System.Threading.Tasks;

/// <summary>
/// Describes a service which can get a session id.
/// </summary>
public interface ISessionIdProvider
{
    /// <summary>
    /// Sets a shopper session id, if a shopper is logged in, or empty stirng if not.
    /// </summary>
    /// <returns>The mobile session id.</returns>
    Task<string?> SetSessionId();

    /// <summary>
    /// Retrieves the session id.
    /// </summary>
    /// <returns>The session id.</returns>
    string? GetSessionId();

    /// <summary>
    /// Clears the session Id, if one exists.
    /// </summary>
    /// <returns>A task for clearing the session id.</returns>
    Task ClearSessionId();
}
