/*
 * Holds three independent flags, each false by default, that mark which low quantity, low supplies
 * or low validity reminders apply to a prescription group.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using System.Text.Json.Serialization;

public record PrescriptionGroupReminder
{
    [JsonPropertyName("for_low_quantity")]
    public bool ForLowQuantity { get; set; }

    [JsonPropertyName("for_low_supplies")]
    public bool ForLowSupplies { get; set; }

    [JsonPropertyName("for_low_validity")]
    public bool ForLowValidity { get; set; }
}
