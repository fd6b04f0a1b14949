/*
 * Exposes the shared customer API message list response in this namespace without adding members.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record GetCustomerMessageListResponseDTO : CustomerApi.Shared.DTO.Messaging.GetCustomerMessageListResponseDTO
{
}
