/*
 * Request body for sending message content to a store, serialized as content and store_id.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record AddCustomerMessageRequestDTO
{
    [property: JsonPropertyName("content")]
    public string Content { get; set; }

    [property: JsonPropertyName("store_id")]
    public string StoreId { get; set; }
}
