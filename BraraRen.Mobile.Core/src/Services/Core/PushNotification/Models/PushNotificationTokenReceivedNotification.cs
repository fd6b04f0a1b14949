/*
 * MediatR notification carrying a push token string to every handler that subscribes to it.
 */
using MediatR;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification.Models;

public record PushNotificationTokenReceivedNotification(string Token) : INotification;
