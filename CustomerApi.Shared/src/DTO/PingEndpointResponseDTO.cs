/*
 * Reports a host, an instant held as a long, and a version in answer to a ping.
 */
namespace CustomerApi.Shared.DTO;

public class PingEndpointResponseDTO
{
    public string Host { get; init; }
    public long Instant { get; init; }

    public string Version { get; init; }
}
