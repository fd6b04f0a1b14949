/*
 * Holds the details used to activate an active script list. These are the person's names, an
 * activation code and a date of birth, each under a snake_case JSON name.
 */
using System.Text.Json.Serialization;
using NodaTime;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ActiveScriptListActivationDataDTO
{
    [JsonPropertyName("given_name")]
    public string? GivenName { get; set; }

    [JsonPropertyName("surname")]
    public string? Surname { get; set; }

    [JsonPropertyName("activation_code")]
    public string? ActivationCode { get; set; }

    /// <summary>
    /// A NodaTime LocalDate is a calendar date with no time of day or time zone.
    /// </summary>
    [JsonPropertyName("date_of_birth")]
    public LocalDate? DateOfBirth { get; set; }
}
