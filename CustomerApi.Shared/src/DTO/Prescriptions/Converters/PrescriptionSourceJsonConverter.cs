using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions.Converters;

/// <summary>
/// Chooses the concrete source type by the object's top-level "name" (KnownPrescriptionSource);
/// another name reads as a plain PrescriptionSource, and an object without a name is a JsonException.
/// </summary>
public class PrescriptionSourceJsonConverter : JsonConverter<IPrescriptionSource>
{
    public override IPrescriptionSource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;
        if (root.ValueKind != JsonValueKind.Object ||
            !root.TryGetProperty("name", out var name) || name.ValueKind != JsonValueKind.String)
            throw new JsonException("A prescription source needs a \"name\".");

        return name.GetString() switch
        {
            KnownPrescriptionSource.Asl => root.Deserialize<AslPrescriptionSource>(options),
            KnownPrescriptionSource.Pds => root.Deserialize<PdsPrescriptionSource>(options),
            KnownPrescriptionSource.Pharmacy => root.Deserialize<PharmacyPrescriptionSource>(options),
            _ => root.Deserialize<PrescriptionSource>(options),
        };
    }

    public override void Write(Utf8JsonWriter writer, IPrescriptionSource value, JsonSerializerOptions options)
    {
        // The concrete type is written, since writing the interface would come back here.
        switch (value)
        {
            case AslPrescriptionSource asl: JsonSerializer.Serialize(writer, asl, options); break;
            case PdsPrescriptionSource pds: JsonSerializer.Serialize(writer, pds, options); break;
            case PharmacyPrescriptionSource pharmacy: JsonSerializer.Serialize(writer, pharmacy, options); break;
            default: JsonSerializer.Serialize(writer, new PrescriptionSource(value.Name, value.Value), options); break;
        }
    }
}
