/*
 * Covers the push token, notification taps whose data may be null, and dequeuing a pending
 * navigation request, which may be null.
 */
namespace BraraRen.Mobile.Core.Services.Core.PushNotification;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Navigation;

/// <summary>
/// Describes a push notification service.
/// </summary>
public partial interface IPushNotificationService
{
    string? GetCurrentPushToken();

    NavigationRequestDTO? DequeuePendingNotificationNavigationRequest();

    void OnNotificationTapped(IDictionary<string, object>? data);
}
