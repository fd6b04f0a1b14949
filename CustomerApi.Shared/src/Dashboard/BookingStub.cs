using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard
{
    /// <summary>
    /// JsonPropertyName fixes the snake_case wire names, so renaming a C# property leaves the JSON
    /// unchanged. Appointment.At is written as a JSON number under "datetime", not as a date
    /// string.
    /// </summary>
    public record BookingStub
    {
        /// <summary>
        /// Booking Stub Appointment
        /// </summary>
        [JsonPropertyName("appointment")]
        public BookingStubAppointment Appointment { get; set; }

        /// <summary>
        /// Manage booking url
        /// </summary>
        [JsonPropertyName("manage_booking_url")]
        public string ManageBookingUrl { get; set; }

        /// <summary>
        /// Patient Stub
        /// </summary>
        [JsonPropertyName("patient")]
        public BookingStubPatient Patient { get; set; }
    }

    /// <summary>
    /// Booking Stub Appointment
    /// </summary>
    public record BookingStubAppointment
    {
        /// <summary>
        /// Booking date
        /// </summary>
        [JsonPropertyName("datetime")]
        public long At { get; set; }

        /// <summary>
        /// Appointment type
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }
    }
}
