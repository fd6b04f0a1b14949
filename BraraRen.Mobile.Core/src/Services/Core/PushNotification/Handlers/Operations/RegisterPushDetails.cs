/*
 * MediatR request carrying a push provider, token, external identifier and fetch time, answered by
 * a response holding only a success flag.
 */
using System;
using MediatR;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification.Handlers.Operations;

public record RegisterPushDetailsRequest(string Provider, string PushToken, string ExternalIdentifier, DateTimeOffset FetchedAt)
    : IRequest<RegisterPushDetailsResponse>;

public record RegisterPushDetailsResponse(bool Success);
