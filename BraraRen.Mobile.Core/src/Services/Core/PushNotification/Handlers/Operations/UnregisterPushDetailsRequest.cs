/*
 * MediatR request pairing a push token to unregister with a reason string.
 */
using MediatR;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification.Handlers.Operations;

public record UnregisterPushDetailsRequest(string PushToken, string Reason)
    : IRequest<UnregisterPushDetailsResponse>;
