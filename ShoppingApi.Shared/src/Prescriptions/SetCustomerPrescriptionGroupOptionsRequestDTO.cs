/*
 * Holds the JSON body for setting a customer prescription group's options, under snake_case names;
 * the nullable optional fields are omitted when null, while the flags are always written.
 */
using NodaTime;
using System.Text.Json.Serialization;
using ShoppingApi.Shared.DTO.Prescriptions.Converters;

namespace ShoppingApi.Shared.DTO.Prescriptions;

/// <summary>
/// Represents a request to set shopping item advanced options for a customer prescription group.
/// </summary>
public record SetCustomerPrescriptionGroupOptionsRequestDTO()
{
    /// <summary>
    /// Has no ignore condition of its own, unlike the optional fields below.
    /// </summary>
    [JsonPropertyName("customer_prescription_group_id")]
    public string? CustomerPrescriptionGroupId { get; set; }

    /// <summary>
    /// A plain bool is always written, so an unset value goes out as false.
    /// </summary>
    [JsonPropertyName("can_substitute")]
    public bool CanSubstitute { get; set; }

    /// <summary>
    /// Omitted only when null, so an empty string is still written.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("description")]
    public string? Description { get; set; }

    /// <summary>
    /// Written only when it has a value; 0 is not null, so it is still sent.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("minimum_supply_interval")]
    public int? MinimumSupplyInterval { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("note")]
    public string? Note { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("quantity_per_supply")]
    public int? QuantityPerSupply { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("quantity_remaining")]
    public int? QuantityRemaining { get; set; }

    /// <summary>
    /// Gets or sets date, as of which the specified <see cref="QuantityRemaining"/> remains true.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("quantity_remaining_on")]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? QuantityRemainingOn { get; set; }

    /// <summary>
    /// Like CanSubstitute, each reminder flag defaults to false and is always written.
    /// </summary>
    [JsonPropertyName("reminder_for_low_quantity")]
    public bool ReminderForLowQuantity { get; set; }

    [JsonPropertyName("reminder_for_low_supplies")]
    public bool ReminderForLowSupplies { get; set; }

    [JsonPropertyName("reminder_for_low_validity")]
    public bool ReminderForLowValidity { get; set; }
}
