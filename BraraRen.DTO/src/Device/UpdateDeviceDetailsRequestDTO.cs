/*
 * Request that sends new device details together with an AddOrUpdateUserDeviceContext value.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UpdateDeviceDetailsRequestDTO
    {
        public AddOrUpdateUserDeviceContext AddOrUpdateUserDeviceContext { get; set; }
        public DeviceDetailsDTO DeviceDetails { get; set; }
    }
}
