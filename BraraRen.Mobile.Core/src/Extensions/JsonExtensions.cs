/*
 * Serializes any object to indented JSON, writing enums as their names and handling NodaTime types
 * through the TZDB provider; it builds fresh options on each call.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class JsonExtensions
{
    public static string ToJson(this object j) => System.Text.Json.JsonSerializer.Serialize(j, new System.Text.Json.JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        }
        .ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb));
}
