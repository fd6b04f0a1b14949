namespace BraraRen.Mobile.Core.Services.Core.Pin;

using System;
using System.Threading.Tasks;

/// <summary>
/// Describes a service which can save and retrieve PIN information.
/// </summary>
public interface IPinService
{
    /// <summary>
    /// Determines whether the pin has been set.
    /// </summary>
    /// <returns>Whether the pin is set (or neff).</returns>
    Task<bool> IsPinSet();

    /// <summary>
    /// Retrieves the cached pin.
    /// </summary>
    /// <returns>The four digit pin.</returns>
    Task<string?> GetPin();

    /// <summary>
    /// Caches the pin.
    /// </summary>
    /// <param name="pin">The four-digit pin code.</param>
    /// <param name="bio">Whether to also set the user's biometric to the same pin (Android only).</param>
    Task SetPin(string pin, bool bio);

    /// <summary>
    /// Determines whether the user can use a biometric unlock.
    /// </summary>
    /// <returns>Whether the user can do biometric.</returns>
    /// <remarks>Doesn't actually use biometric authentication, but checks in the backend that we can (and has been told that).</remarks>
    Task<bool> CanUseBioMetric();

    /// <summary>
    /// Gets unlock info for the pin - extra settings the user has set that might be helpful to recall.
    /// </summary>
    (string? pin, bool useBiometric) GetUnlockInfo();

    /// <summary>
    /// Gets or sets the date and time of the last successful authentication attempt (by pin or biometric), in UTC, or null if there
    /// has been no successful authentication attempt since the cache was cleared.
    /// </summary>
    /// <value>The time of the last authentication attempt, if any; otherwise, null.</value>
    DateTimeOffset? LastAuthenticationTime { get; set; }

    /// <summary>
    /// Clears the PIN storage - basically does alot of the same things as logout, but not exactly.
    ///
    /// This is used for "unpairing" the device physically. This doesn't sever the server link (deregister), but logs the user out to the PIN.
    /// </summary>
    /// <returns>A task to clear the pin info storage.</returns>
    Task Reset();
}
