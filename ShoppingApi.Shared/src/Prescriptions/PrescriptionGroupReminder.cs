/*
 * Holds three separate true/false reminder flags, serialized under a prescription group's
 * "reminder" key; each one defaults to false.
 */
using System.Text.Json.Serialization;

#pragma warning disable 1591

namespace ShoppingApi.Shared.DTO.Prescriptions;

public record PrescriptionGroupReminder
{
    [JsonPropertyName("for_low_quantity")]
    public bool ForLowQuantity { get; set; }
    
    [JsonPropertyName("for_low_supplies")]
    public bool ForLowSupplies { get; set; }

    [JsonPropertyName("for_low_validity")]
    public bool ForLowValidity { get; set; }
}
