/*
 * Record implementing ITokenAction that pairs a customer ID and message ID with an action kind;
 * default! leaves both strings null until assigned.
 */
using System;

using CustomerApi.Shared.Enums;

namespace CustomerApi.Shared.DTO
{
    public record CustomerCommunicationReceivedAction : ITokenAction
    {
        public string CustomerId { get; set; } = default!;
        public string CustomerMessageId { get; set; } = default!;
        public TokenActionKind Action { get; set; }
    }
}
