/*
 * Holds a token redemption outcome only as JSON properties gathered into Extensions, with no fixed
 * fields.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record RedeemTokenOutcomeDTO
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Extensions { get; set; }
}
