namespace BraraRen.Mobile.Core.Services.Core.DeviceId;

/// <summary>
/// Describes a service which can provide a device id.
/// </summary>
public interface IDeviceIdProvider
{
    /// <summary>
    /// Retrieves the device id.
    /// </summary>
    /// <returns>A unique id for this device.</returns>
    string GetDeviceId();
}
