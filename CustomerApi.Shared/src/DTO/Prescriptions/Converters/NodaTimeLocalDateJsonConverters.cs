using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using NodaTime;
using NodaTime.Text;

namespace CustomerApi.Shared.DTO.Prescriptions.Converters;

/// <summary>
/// Reads and writes a LocalDate as an ISO date string ("2024-03-05"); anything else is a JsonException.
/// </summary>
public class NodaTimeLocalDateJsonConverter : JsonConverter<LocalDate>
{
    public override LocalDate Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.String)
            throw new JsonException($"Expected an ISO date string, found {reader.TokenType}.");

        var result = LocalDatePattern.Iso.Parse(reader.GetString()!);
        return result.Success ? result.Value : throw new JsonException(result.Exception.Message);
    }

    public override void Write(Utf8JsonWriter writer, LocalDate value, JsonSerializerOptions options) =>
        writer.WriteStringValue(LocalDatePattern.Iso.Format(value));
}

/// <summary>
/// The nullable form: a JSON null reads as null and null is written as a JSON null.
/// </summary>
public class NullableNodaTimeLocalDateJsonConverter : JsonConverter<LocalDate?>
{
    private static readonly NodaTimeLocalDateJsonConverter Inner = new();

    public override bool HandleNull => true;

    public override LocalDate? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType == JsonTokenType.Null ? null : Inner.Read(ref reader, typeof(LocalDate), options);

    public override void Write(Utf8JsonWriter writer, LocalDate? value, JsonSerializerOptions options)
    {
        if (value.HasValue)
            Inner.Write(writer, value.Value, options);
        else
            writer.WriteNullValue();
    }
}
