/*
 * Record with no members, so unregistering push details returns no data.
 */
namespace BraraRen.Mobile.Core.Services.Core.PushNotification.Handlers.Operations;

public record UnregisterPushDetailsResponse;
