/*
 * Request to unregister a push token from a device, with a free-text reason.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Device
{
    public class UnregisterPushTokenRequestDTO
    {
        public string DeviceIdentifier { get; set; }
        public string PushToken { get; set; }
        public string Reason { get; set; }
    }
}
