using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Messaging;

/// <summary>
/// One message of a customer-store thread. Origin is "customer" or "pharmacy"; ViewedAt stays null
/// until the customer has seen it.
/// </summary>
public record CustomerMessageDTO
{
    [JsonPropertyName("origin")]
    public string Origin { get; set; }

    [JsonPropertyName("content")]
    public string Content { get; set; }

    [JsonPropertyName("created_at")]
    public DateTimeOffset CreatedAt { get; set; }

    [JsonPropertyName("viewed_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DateTimeOffset? ViewedAt { get; set; }
}
