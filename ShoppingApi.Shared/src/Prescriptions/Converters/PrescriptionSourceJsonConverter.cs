/*
 * Reads and writes IPrescriptionSource values by the string under the object's "name" key. Read
 * scans a copy of the reader to find that key at the top level of the current object, then
 * deserializes the whole object from the untouched original reader into the matching concrete
 * type, falling back to PrescriptionSource. Write serializes by runtime type, copying any other
 * implementation into a PrescriptionSource built from its Name and Value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions.Converters;

public class PrescriptionSourceJsonConverter : JsonConverter<IPrescriptionSource>
{
    public override IPrescriptionSource Read(
        ref Utf8JsonReader reader,
        System.Type typeToConvert,
        JsonSerializerOptions options
    )
    {
        // Utf8JsonReader is a struct, so this copies it; advancing the copy leaves reader on the
        // StartObject token for the final deserialize call.
        var lookahead = reader;
        if (lookahead.TokenType != JsonTokenType.StartObject)
            throw new JsonException();

        while (true)
        {
            // Reaching this object's own closing brace means no top-level "name" key exists, for
            // example {"value":"x"}, so the input is rejected.
            if (lookahead.TokenType == JsonTokenType.EndObject && lookahead.CurrentDepth == reader.CurrentDepth)
                throw new JsonException();
            // Only a "name" key directly inside this object counts; nested objects are passed
            // over by depth.
            if (lookahead.TokenType == JsonTokenType.PropertyName &&
                lookahead.CurrentDepth == reader.CurrentDepth + 1 &&
                lookahead.GetString() == "name")
            {
                // Steps onto the key's value; a JSON null there gives a null name, which falls to
                // the default arm.
                lookahead.Read();
                // Each arm reads from reader, not lookahead, so the full object including "name"
                // is deserialized; {"name":"pds",...} becomes PdsPrescriptionSource. Matching is
                // case-sensitive, so "PDS" falls to PrescriptionSource.
                return lookahead.GetString() switch
                       {
                           "asl"      => JsonSerializer.Deserialize<AslPrescriptionSource>(ref reader, options),
                           "pds"      => (IPrescriptionSource)JsonSerializer.Deserialize<PdsPrescriptionSource>(ref reader, options),
                           "pharmacy" => (IPrescriptionSource)JsonSerializer.Deserialize<PharmacyPrescriptionSource>(ref reader, options),
                           _          => (IPrescriptionSource)JsonSerializer.Deserialize<PrescriptionSource>(ref reader, options),
                       };
            }

            // Running out of tokens before finding the key or the closing brace is treated as
            // malformed input.
            if (!lookahead.Read())
            {
                throw new JsonException();
            }
        }
    }

    public override void Write(
        Utf8JsonWriter writer,
        IPrescriptionSource value,
        JsonSerializerOptions options
    )
    {
        switch (value)
        {
            case AslPrescriptionSource aslValue:
                JsonSerializer.Serialize(writer, aslValue, options);
                break;
            case PdsPrescriptionSource pdsValue:
                JsonSerializer.Serialize(writer, pdsValue, options);
                break;
            case PharmacyPrescriptionSource pharmacyValue:
                JsonSerializer.Serialize(writer, pharmacyValue, options);
                break;
            default:
                // Only Name and Value of an unrecognised implementation reach the JSON, and the
                // serializer is handed a concrete type rather than the interface.
                JsonSerializer.Serialize(writer, new PrescriptionSource(value.Name, value.Value), options);
                break;
        }
    }
}
