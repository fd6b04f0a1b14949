/*
 * Mirrors the shared customer API response for marking messages viewed and adds no members.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record SetCustomerMessageListAsViewedResponseDTO : CustomerApi.Shared.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO
{
}
