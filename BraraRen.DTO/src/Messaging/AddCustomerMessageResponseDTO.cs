/*
 * Reuses the shared customer API response shape unchanged and adds no members.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record AddCustomerMessageResponseDTO : CustomerApi.Shared.DTO.Messaging.AddCustomerMessageResponseDTO
{
}
