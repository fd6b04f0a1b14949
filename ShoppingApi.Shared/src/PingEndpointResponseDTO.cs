/*
 * Carries host, a long Instant value and version, each settable only during object initialization.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO
{
    public class PingEndpointResponseDTO
    {
        public string Host { get; init; }
        public long Instant { get; init; }
        public string Version { get; init; }
    }
}
