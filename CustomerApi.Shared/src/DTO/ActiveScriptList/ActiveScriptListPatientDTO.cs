/*
 * Identifies a patient by given name, surname and IHI under snake_case JSON names, and any of the
 * three may be null.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ActiveScriptListPatientDTO
{
    [JsonPropertyName("given_name")]
    public string? GivenName { get; set; }

    [JsonPropertyName("surname")]
    public string? Surname { get; set; }

    [JsonPropertyName("ihi")]
    public string? IHI { get; set; }
}
