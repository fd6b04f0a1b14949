/*
 * Converts NodaTime LocalDate values to and from JSON strings using the ISO year-month-day
 * pattern, and rejects a null or unparsable date instead of producing a default.
 */
using NodaTime.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions.Converters;

public class NodaTimeLocalDateJsonConverter : JsonConverter<NodaTime.LocalDate>
{
    public override bool CanConvert(System.Type typeToConvert) =>
        typeToConvert == typeof(NodaTime.LocalDate);

    public override NodaTime.LocalDate Read(
        ref Utf8JsonReader reader,
        System.Type typeToConvert,
        JsonSerializerOptions options
    )
    {
        var value = reader.GetString();
        // A JSON null gives a null string here, which a non-nullable date cannot hold, so it is
        // reported as malformed JSON.
        if (value == null)
            throw new JsonException();
        // Value throws when the text does not match the ISO pattern, so a bad date fails
        // deserialization rather than yielding a default date.
        NodaTime.LocalDate result = LocalDatePattern.Iso.Parse(value).Value;
        return result;
    }

    public override void Write(
        Utf8JsonWriter writer,
        NodaTime.LocalDate value,
        JsonSerializerOptions options
    ) =>
        writer.WriteStringValue(LocalDatePattern.Iso.Format(value));
}
