/*
 * Prescription-group options in a JSON response with snake_case names. Nullable fields are dropped
 * from the output when null, while the group id and the four bool flags are always written.
 */
using System.Text.Json.Serialization;
using ShoppingApi.Shared.DTO.Prescriptions.Converters;
using NodaTime;

namespace ShoppingApi.Shared.DTO.Prescriptions;

public record SetCustomerPrescriptionGroupOptionsResponseDTO
{
	/// <summary>
	/// The null! initializer only silences nullable warnings; if the JSON omits this field, it
	/// stays null after deserialization.
	/// </summary>
	[JsonPropertyName("customer_prescription_group_id")]
	public string CustomerPrescriptionGroupId { get; set; } = null!;

	[JsonPropertyName("can_substitute")]
	public bool CanSubstitute { get; set; }

	[JsonPropertyName("description")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Description { get; set; }

	[JsonPropertyName("minimum_supply_interval")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public int? MinimumSupplyInterval { get; set; }

	[JsonPropertyName("note")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Note { get; set; }

	[JsonPropertyName("quantity_per_supply")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public int? QuantityPerSupply { get; set; }

	[JsonPropertyName("quantity_remaining")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public int? QuantityRemaining { get; set; }

	/// <summary>
	/// System.Text.Json has no built-in LocalDate support, so this date is read and written through
	/// the named converter.
	/// </summary>
	[JsonPropertyName("quantity_remaining_on")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	[JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
	public LocalDate? QuantityRemainingOn { get; set; }

	/// <summary>
	/// Plain bools have no null, so a false value is still written.
	/// </summary>
	[JsonPropertyName("reminder_for_low_quantity")]
	public bool ReminderForLowQuantity { get; set; }

	[JsonPropertyName("reminder_for_low_supplies")]
	public bool ReminderForLowSupplies { get; set; }

	[JsonPropertyName("reminder_for_low_validity")]
	public bool ReminderForLowValidity { get; set; }
}
