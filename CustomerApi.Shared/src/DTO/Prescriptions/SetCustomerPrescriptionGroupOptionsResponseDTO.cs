/*
 * Response describing a prescription group's options, with snake_case JSON keys. The optional
 * values are nullable and are dropped from the output when null, so a client sees only the fields
 * that hold a value. can_substitute and the three reminder flags are plain bools with no ignore
 * condition, so they are always written. The quantity_remaining_on date goes through a custom
 * converter for nullable NodaTime LocalDate values.
 */
using System.Text.Json.Serialization;
using CustomerApi.Shared.DTO.Prescriptions.Converters;
using LocalDate = NodaTime.LocalDate;

namespace CustomerApi.Shared.DTO.Prescriptions;

public record SetCustomerPrescriptionGroupOptionsResponseDTO
{
    [JsonPropertyName("customer_prescription_group_id")]
    public string CustomerPrescriptionGroupId { get; set; }

    [JsonPropertyName("can_substitute")]
    public bool CanSubstitute { get; set; }

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Description { get; set; }

    [JsonPropertyName("is_packed")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsPacked { get; set; }

    [JsonPropertyName("minimum_supply_interval")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? MinimumSupplyInterval { get; set; }

    [JsonPropertyName("note")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Note { get; set; }

    [JsonPropertyName("quantity_per_supply")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? QuantityPerSupply { get; set; }

    [JsonPropertyName("quantity_remaining")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? QuantityRemaining { get; set; }

    /// <summary>
    /// The custom converter reads and writes the date, while a null value is still left out of the
    /// output by the ignore condition.
    /// </summary>
    [JsonPropertyName("quantity_remaining_on")]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public LocalDate? QuantityRemainingOn { get; set; }

    /// <summary>
    /// The three reminder flags default to false and, lacking an ignore condition, are written even
    /// when false.
    /// </summary>
    [JsonPropertyName("reminder_for_low_quantity")]
    public bool ReminderForLowQuantity { get; set; } = false;

    [JsonPropertyName("reminder_for_low_supplies")]
    public bool ReminderForLowSupplies { get; set; } = false;

    [JsonPropertyName("reminder_for_low_validity")]
    public bool ReminderForLowValidity { get; set; } = false;
}
