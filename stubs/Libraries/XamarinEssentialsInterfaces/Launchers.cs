// Stand-in for Xamarin.Essentials.Implementation's Browser, Email, Sms, PhoneDialer, Map, Share and Launcher:
// each hands what the app asked the phone to open to the device (DeviceHost.Request), which prints it.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class BrowserImplementation : IBrowser
    {
        public Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public Task OpenAsync(string uri, BrowserLaunchMode launchMode) =>
            OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        public Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            if (string.IsNullOrWhiteSpace(uri)) throw new ArgumentNullException(nameof(uri), "Uri cannot be empty.");
            _ = new Uri(uri); // an address that is not absolute fails here, as it does on the phone
            DeviceHost.Request("browser", uri, options?.LaunchMode.ToString());
            return Task.CompletedTask;
        }
    }

    public class EmailImplementation : IEmail
    {
        /// <summary>
        /// The message only becomes one "email" request, with recipients joined by commas and a
        /// null message allowed, and the task completes at once, whereas Xamarin.Essentials opens
        /// the mail composer and throws FeatureNotSupportedException when composing is not
        /// supported.
        /// </summary>
        public Task ComposeAsync(EmailMessage message)
        {
            DeviceHost.Request("email", string.Join(", ", message?.To ?? new()),
                $"subject: {message?.Subject}; body: {message?.Body}");
            return Task.CompletedTask;
        }
    }

    public class SmsImplementation : ISms
    {
        public Task ComposeAsync(SmsMessage message)
        {
            DeviceHost.Request("sms", string.Join(", ", message?.Recipients ?? new()), message?.Body);
            return Task.CompletedTask;
        }
    }

    public class PhoneDialerImplementation : IPhoneDialer
    {
        public void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            DeviceHost.Request("phone", number);
        }
    }

    public class MapImplementation : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            DeviceHost.Request("map", FormattableString.Invariant($"{latitude},{longitude}"), options?.Name);
            return Task.CompletedTask;
        }
    }

    public class ShareImplementation : IShare
    {
        public Task RequestAsync(ShareTextRequest request)
        {
            var parts = new[] { request.Text, request.Uri }.Where(p => !string.IsNullOrEmpty(p));
            DeviceHost.Request("share", string.Join(" ", parts), request.Title ?? request.Subject);
            return Task.CompletedTask;
        }
    }

    public class LauncherImplementation : ILauncher
    {
        public Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File is null) throw new ArgumentNullException(nameof(request));
            DeviceHost.Request("file", request.File.FullPath, request.Title);
            return Task.CompletedTask;
        }
    }
}
