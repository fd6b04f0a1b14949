/*
 * Only the nullable options that a caller sets appear in the JSON. CanSubstitute, the three
 * reminder flags and the group id are written every time, even when they were never assigned.
 */
using System.Text.Json.Serialization;
using CustomerApi.Shared.DTO.Prescriptions.Converters;
using LocalDate = NodaTime.LocalDate;

namespace CustomerApi.Shared.DTO.Prescriptions;

/// <summary>
/// Sets the options of one group; the same fields as SetCustomerPrescriptionGroupOptionsResponseDTO.
/// Nullable members are left out of the JSON when null; CanSubstitute and the reminder flags are
/// always written.
/// </summary>
public record SetCustomerPrescriptionGroupOptionsRequestDTO
{
    /// <summary>
    /// This has no ignore condition, so an unset id is written as a JSON null rather than left out.
    /// </summary>
    [JsonPropertyName("customer_prescription_group_id")]
    public string CustomerPrescriptionGroupId { get; set; }

    /// <summary>
    /// This is a plain bool with no ignore condition, so leaving it unassigned sends false rather
    /// than omitting the key.
    /// </summary>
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
    /// The nullable converter writes this as an ISO date string such as "2024-03-05", and the key
    /// is left out when the value is null.
    /// </summary>
    [JsonPropertyName("quantity_remaining_on")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? QuantityRemainingOn { get; set; }

    /// <summary>
    /// Like CanSubstitute, all three reminder flags are always sent, and any left unassigned go as
    /// false.
    /// </summary>
    [JsonPropertyName("reminder_for_low_quantity")]
    public bool ReminderForLowQuantity { get; set; }

    [JsonPropertyName("reminder_for_low_supplies")]
    public bool ReminderForLowSupplies { get; set; }

    [JsonPropertyName("reminder_for_low_validity")]
    public bool ReminderForLowValidity { get; set; }
}
