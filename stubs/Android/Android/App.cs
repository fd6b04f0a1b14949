// Stand-in for Android.App: the Application, activities and their lifecycle, the manifest attributes,
// and ActivityThread, the part of Android that runs the app's process: it starts the activity an
// intent names (or the one whose [IntentFilter]/MainLauncher matches it, among the app assembly's
// [Activity] classes), reuses a single-top activity on top (OnNewIntent), keeps the activity stack and
// moves activities through created/started/resumed/paused/stopped/destroyed. An address no activity
// of the app claims goes to the phone's browser. The back key goes to an open AiForms dialog (its own
// window, over the activity) before the activity. Everything runs on the main looper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Essentials.Implementation;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public Application()
        {
            Context = this;
        }

        public Application(nint javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The process's application (the one created last).</summary>
        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    internal enum ActivityState
    {
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : ContextWrapper
    {
        internal ActivityState State { get; private set; }

        public Intent Intent { get; set; }

        public Android.Views.Window Window { get; } = new();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>The back key: by default the activity closes.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>Called before every key or touch the user gives the activity.</summary>
        public virtual void OnUserInteraction()
        {
        }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            ActivityThread.Post(() => ActivityThread.Remove(this));
        }

        internal void PerformCreate(Bundle state)
        {
            State = ActivityState.Created;
            OnCreate(state);
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        /// <summary>Brings the activity to the resumed state, through the steps it hasn't passed.</summary>
        internal void PerformResume()
        {
            if (State == ActivityState.Stopped)
            {
                OnRestart();
                State = ActivityState.Created;
            }
            if (State == ActivityState.Created)
            {
                OnStart();
                State = ActivityState.Started;
            }
            if (State is ActivityState.Started or ActivityState.Paused)
            {
                OnResume();
                State = ActivityState.Resumed;
            }
        }

        internal void PerformPause()
        {
            if (State != ActivityState.Resumed) return;
            OnPause();
            State = ActivityState.Paused;
        }

        internal void PerformStop()
        {
            PerformPause();
            if (State is ActivityState.Paused or ActivityState.Started)
            {
                OnStop();
                State = ActivityState.Stopped;
            }
        }

        internal void PerformDestroy()
        {
            PerformStop();
            if (State == ActivityState.Destroyed) return;
            OnDestroy();
            State = ActivityState.Destroyed;
        }

        internal void PerformBackPressed()
        {
            OnUserInteraction();
            OnBackPressed();
        }
    }

    /// <summary>The app's process: its main thread and its activity stack.</summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> Stack = new();

        /// <summary>The activity on top (the one the user sees), or null when none is open.</summary>
        public static Activity CurrentActivity => Stack.LastOrDefault(a => !a.IsFinishing);

        /// <summary>Whether an activity of the app is in the foreground (resumed).</summary>
        public static bool IsForeground => Stack.Any(a => a.State == ActivityState.Resumed);

        internal static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>A key or touch of the user on the activity on top: OnUserInteraction, then what it does.</summary>
        public static void Touch(Action input)
        {
            CurrentActivity?.OnUserInteraction();
            input();
        }

        /// <summary>
        /// The back key: an open AiForms dialog's window gets it first; the activity on top gets it
        /// only when no dialog is open.
        /// </summary>
        public static void PressBack()
        {
            if (!AiForms.Dialogs.Dialog.Instance.OnBackPressed()) CurrentActivity?.PerformBackPressed();
        }

        internal static void StartActivity(Intent intent)
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                Post(() => StartActivity(intent));
                return;
            }

            var type = intent.Component?.Type ?? Resolve(intent);
            if (type == null)
            {
                var scheme = intent.Data?.Scheme;
                if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
                {
                    DeviceHost.Request("browser", intent.DataString);
                    return;
                }
                throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            }

            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            var singleTop = mode != LaunchMode.Multiple || intent.Flags.HasFlag(ActivityFlags.SingleTop);

            if (intent.Flags.HasFlag(ActivityFlags.ClearTop) || mode is LaunchMode.SingleTask or LaunchMode.SingleInstance)
            {
                var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                if (existing != null)
                    foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).ToArray()) Destroy(above);
            }

            var top = CurrentActivity;
            if (top != null && top.GetType() == type && singleTop)
            {
                top.PerformPause();
                top.PerformNewIntent(intent);
                top.PerformResume();
                return;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            top?.PerformPause();
            Stack.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing) return;
            activity.PerformResume();
            if (attribute?.NoHistory != true) top?.PerformStop();
        }

        /// <summary>A finished activity goes; the one below it comes back to the front.</summary>
        internal static void Remove(Activity activity)
        {
            if (!Stack.Contains(activity)) return;
            var wasTop = CurrentActivity == null || Stack.Last() == activity;
            Destroy(activity);
            if (wasTop) CurrentActivity?.PerformResume();
        }

        private static void Destroy(Activity activity)
        {
            activity.PerformDestroy();
            Stack.Remove(activity);
        }

        /// <summary>The app's activity whose manifest entry matches an implicit intent.</summary>
        private static Type Resolve(Intent intent)
        {
            var app = Application.Context ?? throw new InvalidOperationException("The application has not been created");
            var activities = app.GetType().Assembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ActivityAttribute>() != null);

            foreach (var type in activities)
            {
                if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryLauncher)
                    && type.GetCustomAttribute<ActivityAttribute>().MainLauncher)
                    return type;
                if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent)))
                    return type;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public bool AutoVerify { get; set; }

        /// <summary>
        /// Android's test: the action is listed, every category of the intent is listed (starting an
        /// activity adds DEFAULT), and data, when the intent has some, has a listed scheme and host.
        /// </summary>
        internal bool Matches(Intent intent)
        {
            if (!Actions.Contains(intent.Action)) return false;
            var categories = Categories ?? Array.Empty<string>();
            if (!intent.Categories.Append(Intent.CategoryDefault).All(categories.Contains)) return false;

            var schemes = (DataSchemes ?? Array.Empty<string>()).Append(DataScheme).Where(s => s != null).ToArray();
            if (intent.Data == null) return schemes.Length == 0;
            if (!schemes.Contains(intent.Data.Scheme, StringComparer.OrdinalIgnoreCase)) return false;

            var hosts = (DataHosts ?? Array.Empty<string>()).Append(DataHost).Where(h => h != null).ToArray();
            return hosts.Length == 0 || hosts.Contains(intent.Data.Host, StringComparer.OrdinalIgnoreCase);
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) => Name = name;

        public string Name { get; }
        public string Value { get; set; }
    }

    public enum Importance
    {
        Foreground = 100,
        Visible = 200,
        Service = 300,
        Cached = 400,
        Gone = 1000,
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new();

        public sealed class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }

        /// <summary>This process is in the foreground while one of its activities is resumed.</summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState) =>
            outState.Importance = ActivityThread.IsForeground ? Importance.Foreground : Importance.Cached;
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    /// <summary>An intent that someone else (the notification shade) starts for the app later.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;

        private PendingIntent(Context context, Intent intent)
        {
            _context = context;
            _intent = intent;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new(context, intent);

        public void Send() => _context.StartActivity(_intent);
    }
}
