/*
 * Wraps an operation's success flag and result for JSON, keeping any properties read in without a
 * matching member in Extensions.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record OperationResultDTO
{
    [JsonPropertyName("result")]
    public object Result { get; set; }

    [JsonPropertyName("success")]
    public bool Success { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement> Extensions { get; set; }
}

public record OperationResultDTO<T> : OperationResultDTO
{
    /// <summary>
    /// Redeclares Result as type T under the same JSON name, so derived records read and write a
    /// typed result.
    /// </summary>
    [JsonPropertyName("result")]
    public new T Result { get; set; }
}
