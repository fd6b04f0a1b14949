/*
 * Messaging response bodies: Results starts empty, so a reply without "results" gives no stores;
 * the other two records carry no fields.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Messaging;

/// <summary>
/// One message list per store.
/// </summary>
public record GetCustomerMessageListResponseDTO
{
    [JsonPropertyName("results")]
    public List<CustomerMessageListDTO> Results { get; set; } = new();
}

public record AddCustomerMessageResponseDTO
{
}

public record SetCustomerMessageListAsViewedResponseDTO
{
}
