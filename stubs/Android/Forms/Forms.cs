// Stand-in for Xamarin.Forms' Android platform set-up (Xamarin.Forms.Forms.Init of
// Xamarin.Forms.Platform.Android): it gives Xamarin.Forms 5 what its core asks of a platform.
// Device.PlatformServices runs work and timers on the main looper, downloads images from loopback
// addresses only (the phone reaches no other server), keeps the isolated store in the app's files
// folder and opens addresses as Android intents; Device.Info is the phone's screen; DependencyService
// gets the system styles (ISystemResourcesProvider) and the Application.Properties store (IDeserializer).
// Animations complete at once, as on a phone with animations turned off (the ticker is not
// SystemEnabled, so Xamarin.Forms finishes them and does not repeat them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up Xamarin.Forms for the activity; call it on the main thread before LoadApplication.</summary>
        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            if (IsInitialized) return;
            var looper = Looper.MainLooper;
            if (looper == null || !looper.IsCurrentThread)
                throw new InvalidOperationException("Forms.Init must be called on the main thread");

            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(new Handler(looper));
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.AndroidSystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Platform.Android.AndroidDeserializer>();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new();
        private readonly Handler _handler;

        public AndroidPlatformServices(Handler handler) => _handler = handler;

        public bool IsInvokeRequired => !_handler.Looper.IsCurrentThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _handler.Post(action);

        public Ticker CreateTicker() => new MainThreadTicker(_handler);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's text sizes, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Only the phone's own network (loopback) is reachable; elsewhere there is nothing (null).</summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (!uri.IsLoopback) return null;
            using var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (response.StatusCode != HttpStatusCode.OK) return null;
            var copy = new MemoryStream();
            await response.Content.CopyToAsync(copy, cancellationToken).ConfigureAwait(false);
            copy.Position = 0;
            return copy;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidIsolatedStorageFile();

        /// <summary>An address is opened as Android opens it: with the app that claims it, else the browser.</summary>
        public void OpenUriAction(Uri uri) =>
            global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(
                global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri)));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var ms = (long)Math.Max(0, interval.TotalMilliseconds);
            void Tick()
            {
                if (callback()) _handler.PostDelayed(Tick, ms);
            }
            _handler.PostDelayed(Tick, ms);
        }

        public void QuitApplication() => global::Android.App.ActivityThread.CurrentActivity?.Finish();

        /// <summary>
        /// The size a view's native control would ask for: its text laid out in the font size
        /// (about half an em per character, wrapped to the width), buttons and entries at least a
        /// touch target high.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var (text, fontSize, minHeight) = view switch
            {
                Label l => (l.FormattedText?.ToString() ?? l.Text, l.FontSize, 0d),
                Button b => (b.Text, b.FontSize, 48d),
                Entry e => (string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text, e.FontSize, 48d),
                Editor ed => (string.IsNullOrEmpty(ed.Text) ? ed.Placeholder : ed.Text, ed.FontSize, 48d),
                SearchBar s => (s.Text ?? s.Placeholder, s.FontSize, 48d),
                Switch => (null, 0d, 48d),
                CheckBox or RadioButton => (null, 0d, 48d),
                ActivityIndicator => (null, 0d, 48d),
                _ => (null, 0d, 0d),
            };
            if (text == null)
                return new SizeRequest(new Size(minHeight, minHeight));

            var lineHeight = Math.Max(fontSize, 1) * 1.2;
            var width = text.Length * Math.Max(fontSize, 1) * 0.55;
            var lines = 1d;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(Math.Ceiling(width), Math.Max(minHeight, Math.Ceiling(lines * lineHeight))));
        }
    }

    /// <summary>Animation frames: every running animation is finished in one go on the main thread.</summary>
    internal sealed class MainThreadTicker : Ticker
    {
        private readonly Handler _handler;
        private bool _enabled;

        public MainThreadTicker(Handler handler) => _handler = handler;

        /// <summary>Animations are off on this phone.</summary>
        public override bool SystemEnabled => false;

        public override int Insert(Func<long, bool> timeout)
        {
            var id = base.Insert(timeout);
            _handler.Post(Finish);
            return id;
        }

        protected override void EnableTimer() => _enabled = true;

        protected override void DisableTimer() => _enabled = false;

        private void Finish()
        {
            if (_enabled) SendFinish();
        }
    }

    /// <summary>The phone's screen, from the device's display settings.</summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new(DeviceHost.Display.Width, DeviceHost.Display.Height);

        public override Size ScaledScreenSize => new(DeviceHost.Display.Width / ScalingFactor, DeviceHost.Display.Height / ScalingFactor);

        public override double ScalingFactor => DeviceHost.Display.Density;
    }

    /// <summary>The system text styles that Device.Styles names.</summary>
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style Text(double size) => new(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = Text(24),
                [Device.Styles.SubtitleStyleKey] = Text(16),
                [Device.Styles.BodyStyleKey] = Text(16),
                [Device.Styles.CaptionStyleKey] = Text(12),
                [Device.Styles.ListItemTextStyleKey] = Text(16),
                [Device.Styles.ListItemDetailTextStyleKey] = Text(14),
            };
        }
    }

    /// <summary>Application.Properties, kept in the app's files folder.</summary>
    internal sealed class AndroidDeserializer : IDeserializer
    {
        private const string PropertyStoreFile = "PropertyStore.forms";
        private static readonly SemaphoreSlim Gate = new(1, 1);

        private static string Path => System.IO.Path.Combine(DeviceHost.AppDataDirectory, PropertyStoreFile);

        public async Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            await Gate.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!File.Exists(Path)) return null;
                await using var stream = File.OpenRead(Path);
                return stream.Length == 0 ? null : (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
            }
            finally
            {
                Gate.Release();
            }
        }

        public async Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            await Gate.WaitAsync().ConfigureAwait(false);
            try
            {
                await using var stream = File.Create(Path);
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            }
            finally
            {
                Gate.Release();
            }
        }
    }

    /// <summary>The app's isolated store: a folder in its files folder.</summary>
    internal sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
    {
        private static string Full(string path)
        {
            var root = System.IO.Path.Combine(DeviceHost.AppDataDirectory, ".isolated-storage");
            Directory.CreateDirectory(root);
            return System.IO.Path.Combine(root, path.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
