/*
 * Summarizes one booking for the dashboard: when and for whom, which store, and an action to open
 * it, with each field under its snake_case JSON name.
 */
using NodaTime;
using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;
public record BookingSummaryElement : DashboardElement
{
    [JsonPropertyName("action_kind")]
    public string ActionKind { get; set; }
    [JsonPropertyName("action_parameter")]
    public string ActionParameter { get; set; }
    /// <summary>
    /// DateTimeOffset keeps the booking's UTC offset alongside the instant.
    /// </summary>
    [JsonPropertyName("booking_at")]
    public DateTimeOffset BookingAt { get; set; }
    [JsonPropertyName("booking_for")]
    public string BookingFor { get; set; }
    [JsonPropertyName("booking_id")]
    public string BookingId { get; set; }
    /// <summary>
    /// Fixed to booking_summary by overriding the base property.
    /// </summary>
    [JsonPropertyName("element_kind")]
    public override string ElementKind => "booking_summary";
    [JsonPropertyName("element_title")]
    public string ElementTitle { get; set; }
    [JsonPropertyName("store_id")]
    public string StoreId { get; set; }
    [JsonPropertyName("store_name")]
    public string StoreName { get; set; }
}
