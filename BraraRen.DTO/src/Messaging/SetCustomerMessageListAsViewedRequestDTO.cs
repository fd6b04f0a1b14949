/*
 * Identifies the store whose customer message list should be marked viewed, sent as store_id.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record SetCustomerMessageListAsViewedRequestDTO
{
    [property: JsonPropertyName("store_id")]
    public string StoreId { get; set; }
}
