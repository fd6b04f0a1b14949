// Stand-in for Xamarin.Essentials.Implementation's AppInfo, DeviceInfo, DeviceDisplay, Clipboard,
// Permissions, Geolocation and MediaPicker: each answers from what the device set in DeviceHost.
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class AppInfoImplementation : IAppInfo
    {
        public string Name => DeviceHost.AppName;
        public string PackageName => DeviceHost.PackageName;
        public string VersionString => DeviceHost.AppVersion;
        public string BuildString => DeviceHost.AppBuild;

        /// <summary>
        /// Only reports a "settings" request to DeviceHost and returns, whereas Xamarin.Essentials
        /// opens the app's settings page on the phone.
        /// </summary>
        public void ShowSettingsUI() => DeviceHost.Request("settings", DeviceHost.PackageName);
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        public string Model => DeviceHost.DeviceModel;
        public string Manufacturer => DeviceHost.Manufacturer;
        public string Name => DeviceHost.DeviceName;
        public string VersionString => DeviceHost.OsVersion;
        public DevicePlatform Platform => DeviceHost.Platform;
        public DeviceIdiom Idiom => DeviceHost.Idiom;
        public DeviceType DeviceType => DeviceHost.DeviceType;
    }

    public class DeviceDisplayImplementation : IDeviceDisplay
    {
        public DisplayInfo MainDisplayInfo => DeviceHost.Display;
    }

    public class ClipboardImplementation : IClipboard
    {
        public Task SetTextAsync(string text)
        {
            DeviceHost.ClipboardText = text;
            return Task.CompletedTask;
        }

        public Task<string> GetTextAsync() => Task.FromResult(DeviceHost.ClipboardText);
    }

    /// <summary>The user of this phone grants every permission the app asks for.</summary>
    public class PermissionsImplementation : IPermissions
    {
        /// <summary>
        /// Both methods return Granted without looking at the permission, whereas
        /// Xamarin.Essentials reports the real status and, on a request, may prompt the user and
        /// get Denied.
        /// </summary>
        public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }

    public class GeolocationImplementation : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(DeviceHost.Location);
    }

    /// <summary>The camera and the gallery both hand back the file the device names (null: cancelled).</summary>
    public class MediaPickerImplementation : IMediaPicker
    {
        /// <summary>
        /// This is fixed at true, whereas Xamarin.Essentials answers from whether the device has a
        /// camera.
        /// </summary>
        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick("gallery", options);

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Pick("camera", options);

        private static Task<FileResult> Pick(string source, MediaPickerOptions options)
        {
            var file = DeviceHost.MediaPickerFile;
            DeviceHost.Request(source, file ?? "(cancelled)", options?.Title);
            if (file == null) return Task.FromResult<FileResult>(null);
            if (!File.Exists(file)) throw new FileNotFoundException("The picked photo does not exist.", file);

            // The content type is given, as the netstandard FileResult cannot work it out itself.
            var type = Path.GetExtension(file).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                _ => "application/octet-stream",
            };
            return Task.FromResult(new FileResult(Path.GetFullPath(file), type));
        }
    }
}
