// Stand-in for Xamarin.Essentials.Interfaces: the injectable interfaces over the Xamarin.Essentials
// features, with the members that BraraRen.Mobile.Android and BraraRen.Mobile.Core call (same names and shapes as
// the package), plus the
// members the device stand-in needs to make a feature do its job (IShare, IFileSystem, IGeolocation).
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    public interface IAppInfo
    {
        string Name { get; }
        string PackageName { get; }
        string VersionString { get; }
        string BuildString { get; }
        void ShowSettingsUI();
    }

    public interface IDeviceInfo
    {
        string Model { get; }
        string Manufacturer { get; }
        string Name { get; }
        string VersionString { get; }
        DevicePlatform Platform { get; }
        DeviceIdiom Idiom { get; }
        DeviceType DeviceType { get; }
    }

    public interface IDeviceDisplay
    {
        DisplayInfo MainDisplayInfo { get; }
    }

    public interface IFileSystem
    {
        string AppDataDirectory { get; }
        string CacheDirectory { get; }
    }

    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
        void RemoveAll();
    }

    public interface IVersionTracking
    {
        /// <summary>
        /// Xamarin.Essentials' IVersionTracking also has the current, previous and first-installed
        /// versions and builds, their histories and first-launch checks per version and build; this
        /// stub has only these two members.
        /// </summary>
        void Track();
        bool IsFirstLaunchEver { get; }
    }

    public interface IWebAuthenticator
    {
        Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions);
    }

    public interface IClipboard
    {
        Task SetTextAsync(string text);
        Task<string> GetTextAsync();
    }

    public interface IBrowser
    {
        Task OpenAsync(string uri);
        Task OpenAsync(string uri, BrowserLaunchMode launchMode);
        Task OpenAsync(string uri, BrowserLaunchOptions options);
    }

    public interface IGeolocation
    {
        /// <summary>
        /// The package interface also has GetLocationAsync overloads for a fresh fix; this stub has
        /// only the last known location.
        /// </summary>
        Task<Location> GetLastKnownLocationAsync();
    }

    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }

    public interface IShare
    {
        /// <summary>
        /// The package interface also has RequestAsync overloads for plain text and for one or
        /// several files; this stub takes only a ShareTextRequest.
        /// </summary>
        Task RequestAsync(ShareTextRequest request);
    }

    public interface IMap
    {
        Task OpenAsync(double latitude, double longitude, MapLaunchOptions options);
    }

    public interface IPhoneDialer
    {
        void Open(string number);
    }

    public interface IMediaPicker
    {
        bool IsCaptureSupported { get; }
        Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null);
        Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
    }

    public interface ISms
    {
        Task ComposeAsync(SmsMessage message);
    }

    public interface ILauncher
    {
        Task OpenAsync(OpenFileRequest request);
    }
}
