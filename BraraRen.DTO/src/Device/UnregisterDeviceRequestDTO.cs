/*
 * Request to unregister a device, naming it by its device identifier.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UnregisterDeviceRequestDTO
    {
        public string DeviceIdentifier { get; set; }
    }
}
