using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.PushNotification
{
    /// <summary>
    /// Contract for registering this device for push notifications, telling the backend about its
    /// token, and routing notifications that arrive while the app is open.
    /// </summary>
    public partial interface IPushNotificationService : IService
    {
        /// <summary>
        ///     Register with FCM. Can return `null` if registration fails.
        /// </summary>
        /// <param name="canceller"></param>
        /// <returns></returns>
        Task<string?> RegisterForPushNotifications(CancellationToken canceller = default);


        /// <summary>
        /// Forgets the local token and, when notifyApi is true and a token was known, asks the
        /// backend to drop it too; reason is passed through to the backend.
        /// </summary>
        Task UnregisterDevicePushToken(string? reason = null, bool notifyApi = true,
            CancellationToken canceller = default);

        ///  <summary>
        ///      Process a received notification while the app is in the foreground.
        /// 
        ///      If the notification is handled, return `true`.
        ///  </summary>
        ///  <param name="data"></param>
        ///  <returns></returns>
        public bool OnNotificationReceivedInForeground(IDictionary<string, string?> data);

        /// <summary>
        ///     For operating systems where push notifications require user permission, this method should register for the
        ///     push notifications. If permission has not previously been granted, one prompt with the user will appear.
        /// </summary>
        /// <returns></returns>
        public Task<bool> EnsurePermissionsCheck();
    }
}
