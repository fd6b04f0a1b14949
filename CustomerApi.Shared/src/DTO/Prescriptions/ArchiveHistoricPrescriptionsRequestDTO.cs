/*
 * Carries the archive-historic-prescriptions request with snake_case JSON keys; each of its three
 * string properties is left out of the serialized output when null instead of being written as
 * null.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions;

public record ArchiveHistoricPrescriptionsRequestDTO
{
    [JsonPropertyName("customer_prescription_group_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string CustomerPrescriptionGroupId { get; set; }

    [JsonPropertyName("store_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string StoreId { get; set; }

    [JsonPropertyName("store_id_source")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string StoreIdSource { get; set; }
}
