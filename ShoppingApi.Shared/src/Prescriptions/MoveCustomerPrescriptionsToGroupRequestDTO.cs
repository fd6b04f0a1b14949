/*
 * Request body naming a target prescription group and the prescription ids to move into it, with
 * snake_case JSON names; the id list starts empty, not null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions;

public record MoveCustomerPrescriptionsToGroupRequestDTO
{
	[JsonPropertyName("customer_prescription_group_id")]
	public string CustomerPrescriptionGroupId { get; set; } = null!;

	[JsonPropertyName("customer_prescription_ids")]
	public List<string> CustomerPrescriptionIds { get; set; } = new();
}
