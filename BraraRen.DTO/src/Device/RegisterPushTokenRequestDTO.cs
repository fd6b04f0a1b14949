/*
 * Request to register a push token for a device, giving its platform, push provider identifier,
 * device identifier and device type.
 */
namespace BraraRen.DTO.Device
{
    public class RegisterPushTokenRequestDTO
    {
        public string PushToken { get; set; }
        public string DevicePlatform { get; set; }
        public string PushProviderIdentifier { get; set; }
        public string DeviceIdentifier { get; set; }
        public string DeviceType { get; set; }
    }
}
