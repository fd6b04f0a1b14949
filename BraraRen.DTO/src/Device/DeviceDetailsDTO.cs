/*
 * Describes a client device and the app installed on it, all as plain strings. The app fields are
 * identifier, name, version and build. The device fields are identifier, type, name, platform, OS
 * version, idiom, manufacturer, model and resolution.
 */
namespace BraraRen.DTO.Device
{
    public class DeviceDetailsDTO
    {
        public string DeviceIdentifier { get; set; }

        public string AppIdentifier { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppBuild { get; set; }

        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string DevicePlatform { get; set; }
        public string DeviceOSVersion { get; set; }
        public string DeviceIdiom { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceResolution { get; set; }
    }
}
