/*
 * Dashboard reply; Sections starts empty, so it serializes as [] when nothing is added.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;

public record GetDashboardResponse
{
    [JsonPropertyName("sections")]
    public List<DashboardSection> Sections { get; set; } = new();   
}
