/*
 * Builds a snapshot of app and device details for the server-side device DTO from the
 * Xamarin.Essentials app, device and display services and the device id provider. Each dependency
 * is held as a Lazy and is only created the first time a property reads it. The display resolution
 * is read only when the scope asks for it. If a display read fails, the method falls back to the
 * last resolution that was read successfully, which is kept in a field shared across calls.
 */
using System;
using BraraRen.DTO.Device;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Services.Core.DeviceId;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Services.Core.DeviceDetails;

public class DeviceDetailProvider : ServiceBase<DeviceDetailProvider>, IDeviceDetailProvider, ISingleton
{
    private readonly Lazy<IAppInfo> _appInfoFactory;
    private readonly Lazy<IDeviceInfo> _deviceInfoFactory;
    private readonly Lazy<IDeviceDisplay> _deviceDisplayFactory;
    private readonly Lazy<IDeviceIdProvider> _deviceIdProviderFactory;

    /// <summary>
    /// Holds the last resolution string that was read successfully, as the fallback for later
    /// failed reads; it is null until the first successful read.
    /// </summary>
    private string? _lastDeviceResolution;

    /// <summary>
    /// Each of these properties resolves its Lazy on first access, so a service a call never
    /// touches is never created.
    /// </summary>
    protected IAppInfo AppInfo => _appInfoFactory.Value;
    protected IDeviceInfo DeviceInfo => _deviceInfoFactory.Value;
    protected IDeviceDisplay DeviceDisplay => _deviceDisplayFactory.Value;
    protected IDeviceIdProvider DeviceIdProvider => _deviceIdProviderFactory.Value;

    public DeviceDetailProvider(
        Lazy<ILogger> loggerFactory, 
        Lazy<IAppInfo> appInfoFactory, 
        Lazy<IDeviceInfo> deviceInfoFactory, 
        Lazy<IDeviceDisplay> deviceDisplayFactory,
        Lazy<IDeviceIdProvider> deviceIdProviderFactory)
        : base(loggerFactory)
    {
        _appInfoFactory = appInfoFactory;
        _deviceInfoFactory = deviceInfoFactory;
        _deviceDisplayFactory = deviceDisplayFactory;
        _deviceIdProviderFactory = deviceIdProviderFactory;
    }

    /// <summary>
    /// Every call reads fresh values. Enums are turned into strings through interpolation. With
    /// ExcludingDisplayInfo, DeviceResolution is "" and DeviceDisplay is never touched.
    /// </summary>
    public DeviceDetailsDTO GetDeviceDetails(DeviceDetailsScope scope) =>
        new()
        {
            AppVersion = AppInfo.VersionString,
            AppBuild = AppInfo.BuildString,
            AppName = AppInfo.Name,
            DeviceName = DeviceInfo.Name,
            DevicePlatform = $"{DeviceInfo.Platform}",
            DeviceOSVersion = DeviceInfo.VersionString,
            DeviceManufacturer = DeviceInfo.Manufacturer,
            DeviceModel = DeviceInfo.Model,
            DeviceIdiom = $"{DeviceInfo.Idiom}",
            DeviceType = $"{DeviceInfo.DeviceType}",
            DeviceResolution = scope == DeviceDetailsScope.ExcludingDisplayInfo ? "" : TryGetDeviceResolution(),
            DeviceIdentifier = DeviceIdProvider.GetDeviceId(),
            AppIdentifier = AppInfo.PackageName
        };

    /// <summary>
    /// The width, height and density are joined into one string. For example, width 1080, height
    /// 2340 and density 3 give "1080x2340x (3)".
    /// </summary>
    private string TryGetDeviceResolution()
    {
        try
        {
            var resolution =
                $"{DeviceDisplay.MainDisplayInfo.Width}x" +
                $"{DeviceDisplay.MainDisplayInfo.Height}x " +
                $"({DeviceDisplay.MainDisplayInfo.Density})";
            // The fallback is only updated once all three reads have succeeded.
            _lastDeviceResolution = resolution;

            return resolution;
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "Can't get device display details");
            // Returns the previous good value if there is one, otherwise the literal placeholder,
            // so callers always get a non-null string.
            return _lastDeviceResolution ?? "{unavailable}";
        }
    }
}
