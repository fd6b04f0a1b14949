namespace BraraRen.Mobile.Core.Services.Core.PushNotification;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Navigation;

/// <summary>
/// Describes a push notification service.
/// </summary>
public interface IPushNotificationService
{
    /// <summary>
    /// Registers for push notifications.
    /// </summary>
    /// <param name="canceller">A token for cancelling.</param>
    /// <returns>The push token, if any.</returns>
    Task<string?> RegisterForPushNotifications(CancellationToken canceller = default);

    /// <summary>
    /// Returns the push token held now, or null when none is registered.
    /// </summary>
    string? GetCurrentPushToken();

    /// <summary>
    /// Removes the device token; pass false for notifyApi to skip telling the API, and reason is
    /// optional.
    /// </summary>
    Task UnregisterDevicePushToken(
        string? reason = null,
        bool notifyApi = true,
        CancellationToken canceller = default);

    /// <summary>
    /// Handles a notification that arrives while the app is in the foreground; the bool reports the
    /// outcome, and null data is accepted.
    /// </summary>
    bool OnNotificationReceivedInForeground(IDictionary<string, string>? data);

    /// <summary>
    /// Returns the navigation queued by a tapped notification and removes it, or null when nothing
    /// is pending.
    /// </summary>
    NavigationRequestDTO? DequeuePendingNotificationNavigationRequest();

    /// <summary>
    /// Called when the user taps a notification; its data may lead to a queued navigation request.
    /// </summary>
    void OnNotificationTapped(IDictionary<string, object>? data);
}
