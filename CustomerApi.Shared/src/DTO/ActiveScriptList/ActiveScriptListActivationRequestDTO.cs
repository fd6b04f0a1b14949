/*
 * Records when an activation was requested, and when and by whom an activation code was provided,
 * all nullable under snake_case JSON names.
 */
using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ActiveScriptListActivationRequestDTO
{
    [JsonPropertyName("requested_at")]
    public DateTimeOffset? RequestedAt { get; set; }

    [JsonPropertyName("activation_code_provided_at")]
    public DateTimeOffset? ActivationCodeProvidedAt { get; set; }

    [JsonPropertyName("activation_code_provided_by")]
    public string? ActivationCodeProvidedBy { get; set; }
}
