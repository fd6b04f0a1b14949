using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

/// <summary>
/// One booking of the customer. Status is "scheduled", "completed" or "cancelled"; an appointment
/// time may be absent.
/// </summary>
public record CustomerBookingDTO
{
    [JsonPropertyName("booking_id")]
    public string BookingId { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; }

    [JsonPropertyName("booking_appointment_name")]
    public string BookingAppointmentName { get; set; }

    [JsonPropertyName("booking_appointment_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DateTimeOffset? BookingAppointmentAt { get; set; }

    [JsonPropertyName("booking_for")]
    public string BookingFor { get; set; }

    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }

    [JsonPropertyName("booking_management_url")]
    public string BookingManagementUrl { get; set; }
}
