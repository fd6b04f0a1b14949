/*
 * Stores a PIN and a biometric-unlock flag in platform secure storage and tracks the last
 * authentication time in memory. PinService is an instance wrapper whose members forward to the
 * static StaticPinService, so every PinService instance and any direct static caller share the
 * same storage entries and the same LastAuthenticationTime.
 */
using BraraRen.Mobile.Core.Extensions;
using Xamarin.Essentials.Interfaces;
using Serilog;
namespace BraraRen.Mobile.Core.Services.Core.Pin;

public class PinService : ServiceBase<PinService>, IPinService
{
    public PinService(Lazy<ILogger> loggerFactory) : base(loggerFactory)
    {
    }

    public async Task<bool> IsPinSet() => StaticPinService.IsPinSet();

    public async Task<bool> CanUseBioMetric() => StaticPinService.CanUseBioMetric();

    public async Task<string?> GetPin() => StaticPinService.GetPin();

    public async Task SetPin(string pin, bool bio) => StaticPinService.SetPin(pin, bio);

    public (string? pin, bool useBiometric) GetUnlockInfo() => (StaticPinService.GetPin(), StaticPinService.CanUseBioMetric());

    public async Task Reset() => StaticPinService.Reset();

    public DateTimeOffset? LastAuthenticationTime
    {
        get => StaticPinService.LastAuthenticationTime;
        set => StaticPinService.LastAuthenticationTime = value;
    }
}

public static class StaticPinService
{
    /// <summary>
    /// The secure storage implementation is created on first use of SecureStorage, not when the
    /// type loads.
    /// </summary>
    private static readonly Lazy<ISecureStorage> _secureStorageFactory = new(() => new Xamarin.Essentials.Implementation.SecureStorageImplementation());
    private const string PinKey = "pin";
    private const string BioKey = "pin.bio";

    private static ISecureStorage SecureStorage => _secureStorageFactory.Value;
    /// <summary>
    /// Held only in memory, so it does not survive the process; SetPin sets it to the current time
    /// and Reset clears it.
    /// </summary>
    public static DateTimeOffset? LastAuthenticationTime { get; set; }

    public static string? GetPin() => SecureStorage.GetOrDefaultSync<string?>(PinKey);

    public static void SetPin(string pin, bool bio)
    {
        SecureStorage.SetSync(PinKey, pin);
        SecureStorage.SetSync(BioKey, bio);
        LastAuthenticationTime = DateTimeOffset.Now;
    }

    public static void Reset()
    {
        SecureStorage.Remove(PinKey);
        SecureStorage.Remove(BioKey);
        LastAuthenticationTime = null;
    }

    /// <summary>
    /// Reads storage on every call, so after Reset removes the key this becomes false.
    /// </summary>
    public static bool IsPinSet() => GetPin() is not null;

    public static bool CanUseBioMetric() => SecureStorage.GetOrDefaultSync<bool>(BioKey);
}
