namespace BraraRen.Mobile.Core.Services.Core.DeviceDetails;

using BraraRen.DTO.Device;

/// <summary>
/// Describes device attribute options.
/// </summary>
public enum DeviceDetailsScope
{
    /// <summary>
    /// Returns device attributes (and display information).
    /// </summary>
    All,

    /// <summary>
    /// Returns device attributes but excludes display information.
    /// </summary>
    ExcludingDisplayInfo,
}

/// <summary>
/// Describes a service that returns device details.
/// </summary>
public interface IDeviceDetailProvider
{
    /// <summary>
    /// Retrieves device details.
    /// </summary>
    /// <param name="scope">Defines the scope of details request.</param>
    /// <returns>The device details.</returns>
    DeviceDetailsDTO GetDeviceDetails(DeviceDetailsScope scope = DeviceDetailsScope.All);
}
