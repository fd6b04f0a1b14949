// Stand-in for the Android halves of the plug-ins: Xamarin.Essentials' Android-only API (Platform.Init
// and CurrentActivity, WebAuthenticatorCallbackActivity, Permissions.BasePlatformPermission with its
// Android permission list, and PermissionStatus as the Android build's code sees it), Plugin.PushNotification's
// PushNotificationManager (the push service set-up, and a tapped notification's intent handed to the
// app's handler), and Branch's BranchAndroid. Each forwards to the shared stand-ins in stubs/Libraries.
extern alias xe;

using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using BranchXamarinSDK;
using Plugin.PushNotification;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Context AppContext => Application.Context;

        /// <summary>The activity on top; null when none is open.</summary>
        public static Activity CurrentActivity => ActivityThread.CurrentActivity;

        public static void Init(Application application)
        {
        }

        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    /// <summary>
    /// Receives the sign-in callback address and closes. The phone's WebAuthenticator (the
    /// Xamarin.Essentials.Interfaces stand-in) completes a sign-in itself when the page leads back to
    /// the callback, so no sign-in is left waiting for this activity.
    /// </summary>
    public class WebAuthenticatorCallbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }

    public static partial class Permissions
    {
        /// <summary>A permission made of Android manifest permissions (isRuntime: asked of the user).</summary>
        public class BasePlatformPermission : xe::Xamarin.Essentials.Permissions.BasePlatformPermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                Array.Empty<(string, bool)>();
        }
    }

    /// <summary>
    /// The values of Xamarin.Essentials' PermissionStatus, for code compiled against this assembly with
    /// the netstandard Xamarin.Essentials referenced under an alias (its Permissions class would clash
    /// with the one above).
    /// </summary>
    public static class PermissionStatus
    {
        public static readonly xe::Xamarin.Essentials.PermissionStatus Unknown = xe::Xamarin.Essentials.PermissionStatus.Unknown;
        public static readonly xe::Xamarin.Essentials.PermissionStatus Denied = xe::Xamarin.Essentials.PermissionStatus.Denied;
        public static readonly xe::Xamarin.Essentials.PermissionStatus Disabled = xe::Xamarin.Essentials.PermissionStatus.Disabled;
        public static readonly xe::Xamarin.Essentials.PermissionStatus Granted = xe::Xamarin.Essentials.PermissionStatus.Granted;
        public static readonly xe::Xamarin.Essentials.PermissionStatus Restricted = xe::Xamarin.Essentials.PermissionStatus.Restricted;
    }
}

namespace Plugin.PushNotification
{
    public static class PushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; } = "PushNotificationChannel";

        public static string DefaultNotificationChannelName { get; set; } = "General";

        public static NotificationImportance DefaultNotificationChannelImportance { get; set; } = NotificationImportance.Default;

        /// <summary>The flags of the intent a tapped notification starts the app with.</summary>
        public static ActivityFlags? NotificationActivityFlags { get; set; } = ActivityFlags.ClearTop | ActivityFlags.SingleTop;

        /// <summary>
        /// Installs the app's handler; makes the default notification channel; resetToken drops the
        /// install's token and autoRegistration registers for one.
        /// </summary>
        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken,
            bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            CrossPushNotification.Current.NotificationHandler = pushNotificationHandler;
            if (createDefaultNotificationChannel && context.GetSystemService(Context.NotificationService) is NotificationManager manager)
                manager.CreateNotificationChannel(new NotificationChannel(DefaultNotificationChannelId, DefaultNotificationChannelName, DefaultNotificationChannelImportance));
            if (resetToken) CrossPushNotification.Current.UnregisterForPushNotifications();
            if (autoRegistration) CrossPushNotification.Current.RegisterForPushNotifications();
        }

        /// <summary>An intent with extras is a tapped notification: its data goes to the app as opened.</summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null || extras.IsEmpty) return;
            var data = extras.KeySet().ToDictionary(key => key, extras.Get);
            (CrossPushNotification.Current as PushNotificationImplementation)?.Open(data);
        }
    }
}

namespace BranchXamarinSDK
{
    public class BranchAndroid
    {
        private static readonly BranchAndroid Instance = new();

        public static BranchAndroid getInstance() => Instance;

        /// <summary>Starts Branch's session for the app's listener.</summary>
        public static void Init(Context context, string branchKey, IBranchBUOSessionInterface callback) =>
            Branch.GetInstance().InitSession(callback);

        /// <summary>The link an intent brought: a new session with its parameters.</summary>
        public void SetNewUrl(Android.Net.Uri uri)
        {
            if (uri != null) Branch.GetInstance().OpenLink(uri.ToString());
        }
    }
}
