/*
 * Asks for a store's customer message list, sending the store id as store_id.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Messaging;

public record GetCustomerMessageListRequestDTO
{
    [property: JsonPropertyName("store_id")]
    public string StoreId { get; set; }
}
