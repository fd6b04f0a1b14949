namespace BraraRen.Mobile.Core.Api.Interfaces
{
    /// <summary>
    /// Answer of the ping endpoints: which host answered, when (Unix time) and its version.
    /// </summary>
    public class PingEndpointResponseDTO
    {
        public string Host { get; init; }
        public long Instant { get; init; }
        public string Version { get; init; }
    }
}
