// Stand-in for Android.Content (+ .PM, .Res), Android.Net.Uri and Android.Provider.Settings as BraraRen.Mobile.Android
// uses them: a Context opens the app's assets (the files packed under Assets/ beside the app's
// assembly), answers its label and system services, and starts activities (through ActivityThread);
// Intent carries an action, data, categories, extras and flags; ANDROID_ID is made once per install
// and kept in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Xamarin.Essentials.Implementation;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string ActivityService = "activity";

        private static readonly AssetManager SharedAssets = new();

        public virtual Context ApplicationContext => Application.Context;

        public virtual AssetManager Assets => SharedAssets;

        public virtual string PackageName => DeviceHost.PackageName;

        public virtual ApplicationInfo ApplicationInfo { get; } = new();

        public virtual PackageManager PackageManager { get; } = new();

        public virtual Resources Resources { get; } = new();

        public virtual ContentResolver ContentResolver { get; } = new();

        /// <summary>
        /// Only the notification and activity names give a service in this stub, and any other name
        /// gives null, whereas Android also returns its other system services.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => NotificationManager.Instance,
            ActivityService => ActivityManager.Instance,
            _ => null,
        };

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);

        /// <summary>
        /// The options bundle is ignored in this stub, unlike Android, which applies the launch
        /// options it holds.
        /// </summary>
        public virtual void StartActivity(Intent intent, Bundle options) => ActivityThread.StartActivity(intent);
    }

    public class ContextWrapper : Context
    {
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context packageContext, Type type)
        {
            // A null context falls back to the device's package name here, where Android throws.
            PackageName = packageContext?.PackageName ?? DeviceHost.PackageName;
            Type = type;
        }

        public string PackageName { get; }
        public string ClassName => Type.FullName;
        internal Type Type { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x00008000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly List<string> _categories = new();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public Intent(Context packageContext, Type type) => Component = new ComponentName(packageContext, type);

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public ICollection<string> Categories => _categories;

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>The extras, or null when none were put.</summary>
        public Bundle Extras { get; private set; }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category)) _categories.Add(category);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            (Extras ??= new Bundle()).PutAll(extras);
            return this;
        }

        public override string ToString() =>
            $"Intent {{ act={Action} dat={DataString} cmp={Component?.ClassName} flg={Flags} }}";
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public sealed class PackageManager : Java.Lang.Object
    {
    }

    public sealed class ApplicationInfo : Java.Lang.Object
    {
        /// <summary>The app's name as the launcher shows it.</summary>
        public string LoadLabel(PackageManager pm) => DeviceHost.AppName;
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: the files under Assets/ in the app's folder (where its assembly is).</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>Where the installed build's assets are, when the device installed another build than the one beside the assembly.</summary>
        public static string Folder { get; set; }

        private static string Root
        {
            get
            {
                if (Folder != null) return Folder;
                var app = Application.Context ?? throw new InvalidOperationException("The application has not been created");
                return Path.Combine(Path.GetDirectoryName(app.GetType().Assembly.Location) ?? AppContext.BaseDirectory, "Assets");
            }
        }

        public Stream Open(string fileName)
        {
            var path = Path.Combine(Root, fileName);
            if (!File.Exists(path)) throw new FileNotFoundException($"{fileName} is not an asset of the app", fileName);
            return File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return Array.Empty<string>();
            var names = new List<string>();
            foreach (var entry in Directory.EnumerateFileSystemEntries(folder)) names.Add(Path.GetFileName(entry));
            return names.ToArray();
        }
    }

    public sealed class Resources : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private readonly System.Uri _uri;

        private Uri(string text)
        {
            _text = text;
            // Text that is not an absolute URI still keeps its text for ToString but gives null
            // Scheme, Host, Path and Query here, whereas Android's Uri also parses relative and
            // opaque strings.
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public string Scheme => _uri?.Scheme;
        public string Host => _uri?.Host;
        public string Path => _uri?.AbsolutePath;
        /// <summary>
        /// An absolute URI without a query gives an empty string here, where Android gives null.
        /// </summary>
        public string Query => _uri?.Query.TrimStart('?');

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// ANDROID_ID: 16 hex digits made once for this install and kept in its data folder;
            /// other names have no value.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Only android_id has a value in this stub, while Android also answers its other
                // secure settings.
                if (name != AndroidId) return null;
                var file = System.IO.Path.Combine(DeviceHost.DataFolder, "android_id");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(DeviceHost.DataFolder);
                    File.WriteAllText(file, Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
                }
                return File.ReadAllText(file);
            }
        }
    }
}
