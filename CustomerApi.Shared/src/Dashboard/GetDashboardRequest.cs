/*
 * Request body naming the customer whose dashboard is wanted.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;
public record GetDashboardRequest
{
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }
}
