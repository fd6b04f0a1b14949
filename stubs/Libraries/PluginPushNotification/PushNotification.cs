// Stand-in for Plugin.PushNotification (shared core): CrossPushNotification.Current, IPushNotification
// with its token and events, and the handler interface a platform app implements. The token is the one
// the device made (DeviceHost.PushToken); a notification the device delivers (Receive / Open) reaches
// the handler the app installed and the events.
using System;
using System.Collections.Generic;
using Xamarin.Essentials.Implementation;

namespace Plugin.PushNotification
{
    public enum PushNotificationErrorType
    {
        Unknown,
        PermissionDenied,
        RegistrationFailed,
        UnregistrationFailed,
    }

    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token) => Token = token;
        public string Token { get; }
    }

    public class PushNotificationErrorEventArgs : EventArgs
    {
        public PushNotificationErrorEventArgs(PushNotificationErrorType type, string message)
        {
            Type = type;
            Message = message;
        }

        public PushNotificationErrorType Type { get; }
        public string Message { get; }
    }

    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;
        public IDictionary<string, object> Data { get; }
    }

    public class PushNotificationResponseEventArgs : EventArgs
    {
        public PushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public string Identifier { get; }
        public IDictionary<string, object> Data { get; }
    }

    /// <summary>A tap on a notification (Identifier names the action button, empty for the body).</summary>
    public class NotificationResponse
    {
        public NotificationResponse(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public string Identifier { get; }
        public IDictionary<string, object> Data { get; }
    }

    public interface IPushNotificationHandler
    {
        void OnError(string error);
        void OnOpened(NotificationResponse response);
        void OnAction(NotificationResponse response);
        void OnReceived(IDictionary<string, object> parameters);
    }

    public interface IPushNotification
    {
        string Token { get; }
        Action<string> SaveToken { get; set; }
        Func<string> RetrieveSavedToken { get; set; }
        IPushNotificationHandler NotificationHandler { get; set; }

        event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;
        event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;

        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
    }

    public static class CrossPushNotification
    {
        public static IPushNotification Current { get; } = new PushNotificationImplementation();
    }

    /// <summary>
    /// The phone's push service as the app sees it. The device (or the Android stand-in) calls
    /// <see cref="Receive"/> when a notification arrives and <see cref="Open"/> when the user taps one.
    /// </summary>
    public class PushNotificationImplementation : IPushNotification
    {
        private string _savedToken;

        public PushNotificationImplementation()
        {
            SaveToken = t => _savedToken = t;
            RetrieveSavedToken = () => _savedToken;
        }

        public string Token => RetrieveSavedToken?.Invoke();
        public Action<string> SaveToken { get; set; }
        public Func<string> RetrieveSavedToken { get; set; }
        public IPushNotificationHandler NotificationHandler { get; set; }

        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<PushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<PushNotificationErrorEventArgs> OnNotificationError;

        /// <summary>Asks the push service for this install's token, saves it and reports it.</summary>
        public void RegisterForPushNotifications()
        {
            string token;
            try
            {
                token = DeviceHost.PushToken;
            }
            catch (Exception e)
            {
                NotificationHandler?.OnError(e.Message);
                OnNotificationError?.Invoke(this, new PushNotificationErrorEventArgs(PushNotificationErrorType.RegistrationFailed, e.Message));
                return;
            }

            SaveToken?.Invoke(token);
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        /// <summary>Deletes this install's token: a later registration gets a new one.</summary>
        public void UnregisterForPushNotifications()
        {
            DeviceHost.PushToken = null;
        }

        /// <summary>A notification with this data arrives on the phone.</summary>
        public void Receive(IDictionary<string, object> data)
        {
            var copy = new Dictionary<string, object>(data);
            NotificationHandler?.OnReceived(copy);
            OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(copy));
        }

        /// <summary>The user taps a notification with this data.</summary>
        public void Open(IDictionary<string, object> data)
        {
            var response = new NotificationResponse(new Dictionary<string, object>(data), "");
            NotificationHandler?.OnOpened(response);
            OnNotificationOpened?.Invoke(this, new PushNotificationResponseEventArgs(response.Data, ""));
        }
    }
}
