/*
 * Gives derived records a dictionary that catches unmatched JSON properties so System.Text.Json
 * round-trips them.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record ExtensionItemBase:IExtensionItem
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData
    {
        get;
        set;
    }
}
