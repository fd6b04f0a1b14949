/*
 * Request body pairing a target group id with the prescription ids to move, using snake_case JSON
 * keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions;

public record MoveCustomerPrescriptionsToGroupRequestDTO
{
    [JsonPropertyName("customer_prescription_group_id")]
    public string CustomerPrescriptionGroupId { get; set; }

    [JsonPropertyName("customer_prescription_ids")]
    public List<string> CustomerPrescriptionIds { get; set; } = [];
}
