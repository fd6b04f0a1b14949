/*
 * Converts nullable NodaTime LocalDate values to and from ISO year-month-day JSON strings. A null
 * string read becomes a null date, while text that does not match the pattern still throws from
 * Value.
 */
using NodaTime.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions.Converters;

public class NullableNodaTimeLocalDateJsonConverter : JsonConverter<NodaTime.LocalDate?>
{
    public override bool CanConvert(System.Type typeToConvert) =>
        typeToConvert == typeof(NodaTime.LocalDate?);

    public override NodaTime.LocalDate? Read(
        ref Utf8JsonReader reader,
        System.Type typeToConvert,
        JsonSerializerOptions options
    )
    {
        var value = reader.GetString();
        NodaTime.LocalDate? result =
            value == null ? null : LocalDatePattern.Iso.Parse(value).Value;
        return result;
    }

    public override void Write(
        Utf8JsonWriter writer,
        NodaTime.LocalDate? value,
        JsonSerializerOptions options
    )
    {
        // With no value, nothing at all is written for this property.
        if (value.HasValue)
            writer.WriteStringValue(LocalDatePattern.Iso.Format(value.Value));
    }
}
