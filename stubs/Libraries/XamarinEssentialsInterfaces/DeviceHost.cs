// Stand-in for the phone behind Xamarin.Essentials (part of the Xamarin.Essentials.Interfaces
// stand-in): the one place where the device program sets what the phone is (data folder, device and
// app settings, location, picked photo, fingerprint, push token) and learns what the app asked the
// phone to open (browser, mail, SMS, dialer, map, share sheet, settings, store review, sign-in).
using System;
using System.IO;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>What the app asked the phone to do: Kind is e.g. "browser", Target the address.</summary>
    public sealed record DeviceRequest(string Kind, string Target, string Detail = null)
    {
        public override string ToString() =>
            string.IsNullOrEmpty(Detail) ? $"{Kind}: {Target}" : $"{Kind}: {Target} ({Detail})";
    }

    public static class DeviceHost
    {
        /// <summary>The app's private folder; app files, cache and stored preferences live under it.</summary>
        public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "brararen-device");

        public static string AppDataDirectory => Folder("files");
        public static string CacheDirectory => Folder("cache");
        internal static string PreferencesDirectory => Folder("shared_prefs");

        public static string AppName { get; set; } = "braraRen";
        public static string PackageName { get; set; } = "com.brararen.mobile";
        public static string AppVersion { get; set; } = "1.0.0";
        public static string AppBuild { get; set; } = "1";

        public static string DeviceName { get; set; } = "Console phone";
        public static string DeviceModel { get; set; } = "Console";
        public static string Manufacturer { get; set; } = "BraraRen";
        public static string OsVersion { get; set; } = "14";
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;
        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;
        public static DeviceType DeviceType { get; set; } = DeviceType.Virtual;
        public static DisplayInfo Display { get; set; } =
            new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

        /// <summary>Where the phone is; null when it has no fix.</summary>
        public static Location Location { get; set; }

        /// <summary>The photo the camera or the gallery hands back; null when the user cancels.</summary>
        public static string MediaPickerFile { get; set; }

        public static bool FingerprintAvailable { get; set; }

        /// <summary>The text on the phone's clipboard.</summary>
        public static string ClipboardText { get; set; }

        /// <summary>
        /// The push token of this install: made (a GUID) on first use and kept in the data folder, so a
        /// second start has the same one. Setting null deletes it, so the next use makes a new one.
        /// </summary>
        public static string PushToken
        {
            get
            {
                var file = Path.Combine(AppDataDirectory, "push-token");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }
            set
            {
                var file = Path.Combine(AppDataDirectory, "push-token");
                if (value == null) File.Delete(file);
                else File.WriteAllText(file, value);
            }
        }

        /// <summary>Receives every request the app makes of the phone; by default it is printed.</summary>
        public static Action<DeviceRequest> OnRequest { get; set; } = r => Console.WriteLine($"[phone] {r}");

        public static void Request(string kind, string target, string detail = null) =>
            OnRequest?.Invoke(new DeviceRequest(kind, target, detail));

        private static string Folder(string name)
        {
            var path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
