/*
 * Builds the fee request body. Either property is left out of the serialized JSON while it is
 * null, so unset filters are not sent.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.DeliveryOptions;

public record GetStandardDeliveryFeesRequestDTO
{
    [JsonPropertyName("store_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? StoreId { get; set; }

    [JsonPropertyName("store_id_kind")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? StoreIdKind { get; set; }
}
