/*
 * Shared System.Text.Json settings for health program payloads: web defaults, snake_case names,
 * enums as strings, Id through IdJsonConverter, and NodaTime types with TZDB zones.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using BraraRen.DTO.HealthProgram.Converters;
using NodaTime;
using NodaTime.Serialization.SystemTextJson;

namespace BraraRen.DTO.HealthProgram;

public class HealthProgramApiJsonOptions
{
    /// <summary>
    /// The property has a public setter, so assigning a new instance changes what every later
    /// reader gets.
    /// </summary>
    public static JsonSerializerOptions ProjectDefaults { get; set; } = new JsonSerializerOptions(JsonSerializerDefaults.Web)
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        Converters       =
        {
            new IdJsonConverter(),
            new JsonStringEnumConverter(),
        },
    }.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
}
