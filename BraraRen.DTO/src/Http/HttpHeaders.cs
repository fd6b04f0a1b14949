/*
 * Header names kept as shared string constants, so code that sends them and code that reads them
 * use the same spellings; most take an App- prefix, while User-Agent is the standard header.
 */
namespace BraraRen.DTO.Http
{
    public static class HttpHeaders
    {
        public const string AppVersion = "App-Version";
        public const string AppBuild = "App-Build";
        public const string AppIdentifier = "App-Identifier";

        public const string AppConformanceIdentifier = "App-Conformance-Identifier";

        public const string DevicePlatform = "App-Device-Platform";
        public const string DeviceIdentifier = "App-Device-Identifier";
        public const string UserAgent = "User-Agent";

        public const string _TempAuth = "_t";
    }
}
