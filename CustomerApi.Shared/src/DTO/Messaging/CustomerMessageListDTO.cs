using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Messaging;

/// <summary>
/// The messages between the customer and one store.
/// </summary>
public record CustomerMessageListDTO
{
    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }

    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }

    [JsonPropertyName("messages")]
    public List<CustomerMessageDTO> Messages { get; set; } = new();
}
