using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.Converters;

/// <summary>
/// Writes an Id as the bare JSON number of its Value and reads it back from one; any other token is
/// a JsonException.
/// </summary>
public class IdJsonConverter : JsonConverter<Id>
{
    public override Id Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.Number || !reader.TryGetInt64(out var value))
            throw new JsonException($"An id must be a whole JSON number, found {reader.TokenType}.");

        return new Id(value);
    }

    public override void Write(Utf8JsonWriter writer, Id value, JsonSerializerOptions options) =>
        writer.WriteNumberValue(value.Value);
}
