// Stand-in for Plugin.Fingerprint: CrossFingerprint.Current. The phone has a fingerprint reader only
// when the device says so (DeviceHost.FingerprintAvailable); then the prompt is handed to the device
// and the enrolled finger is accepted.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials.Implementation;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        NotAvailable,
        UnknownError,
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new FingerprintImplementation();
    }

    internal sealed class FingerprintImplementation : IFingerprint
    {
        /// <summary>
        /// The allowAlternativeAuthentication argument is ignored here; in Plugin.Fingerprint it
        /// lets a device PIN or pattern count as available.
        /// </summary>
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) =>
            Task.FromResult(DeviceHost.FingerprintAvailable);

        /// <summary>
        /// This stub succeeds at once whenever a reader is available, whereas Plugin.Fingerprint
        /// waits for the user, who can cancel or fail.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!DeviceHost.FingerprintAvailable)
                return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable });

            DeviceHost.Request("fingerprint", authRequestConfig.Title, authRequestConfig.Reason);
            return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded });
        }
    }
}
