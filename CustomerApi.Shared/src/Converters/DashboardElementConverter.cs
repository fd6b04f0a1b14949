/*
 * Reads and writes the DashboardElement hierarchy as JSON, choosing the concrete type from an
 * "element_kind" string property. Read scans a copy of the reader forward to find that property,
 * then deserializes the whole object from the untouched original reader as the matching subtype.
 * Write goes the other way: it tests the runtime type and serializes as that subtype, so the
 * subtype's own properties, including its fixed element_kind, are written out.
 */
using System;
using CustomerApi.Shared.Dashboard;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Converters;

public class DashboardElementConverter : JsonConverter<DashboardElement>
{
    /// <summary>
    /// Unknown or null kinds fall back to the base type; for example
    /// {"element_kind":"order_summary",...} yields an OrderSummaryElement. Every branch
    /// deserializes with default options, not the caller's options.
    /// </summary>
    public override DashboardElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Utf8JsonReader is a struct, so this is a copy: scanning it ahead leaves reader at the
        // StartObject for the later Deserialize call, which must consume the whole object.
        Utf8JsonReader utf8JsonReader = reader;
        if (utf8JsonReader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }
        // Walks token by token, and throws if it sees any EndObject or runs out of data before the
        // kind is found, even when that EndObject closes a nested object. So element_kind must
        // appear before any nested object closes.
        while (true)
        {
            if (utf8JsonReader.TokenType == JsonTokenType.EndObject)
            {
                throw new JsonException();
            }
            if (utf8JsonReader.TokenType == JsonTokenType.PropertyName && !(utf8JsonReader.GetString() != "element_kind"))
            {
                break;
            }
            if (utf8JsonReader.Read())
            {
                continue;
            }
            throw new JsonException();
        }
        // Steps onto the property's value; GetString throws if that value is neither a string nor
        // null.
        utf8JsonReader.Read();
        return utf8JsonReader.GetString() switch
        {
            "blank_slate" => JsonSerializer.Deserialize<BlankSlateElement>(ref reader, (JsonSerializerOptions)null), 
            "booking_summary" => JsonSerializer.Deserialize<BookingSummaryElement>(ref reader, (JsonSerializerOptions)null), 
            "marketing_content_image_only" => JsonSerializer.Deserialize<MarketingContentImageOnlyElement>(ref reader, (JsonSerializerOptions)null), 
            "order_summary" => JsonSerializer.Deserialize<OrderSummaryElement>(ref reader, (JsonSerializerOptions)null), 
            "asl_summary" => JsonSerializer.Deserialize<AslSummaryElement>(ref reader, (JsonSerializerOptions)null), 
            "health_program_summary" => JsonSerializer.Deserialize<HealthProgramSummaryElement>(ref reader, (JsonSerializerOptions)null), 
            "product_suggestion" => JsonSerializer.Deserialize<ProductSuggestionElement>(ref reader, (JsonSerializerOptions)null), 
            _ => JsonSerializer.Deserialize<DashboardElement>(ref reader, (JsonSerializerOptions)null), 
        };
    }

    /// <summary>
    /// Casting to the concrete type makes the serializer use that type's contract, so the subtype's
    /// properties appear; these branches pass the caller's options.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, DashboardElement value, JsonSerializerOptions options)
    {
        object obj;
        if ((obj = value as BlankSlateElement) == null)
        {
            if ((obj = value as BookingSummaryElement) == null)
            {
                if ((obj = value as MarketingContentImageOnlyElement) == null)
                {
                    if ((obj = value as OrderSummaryElement) == null)
                    {
                        if ((obj = value as AslSummaryElement) == null)
                        {
                            if ((obj = value as HealthProgramSummaryElement) == null)
                            {
                                if ((obj = value as ProductSuggestionElement) == null)
                                {
                                    // Any other runtime type, including the base type itself,
                                    // is written with default options, matching how Read reads it.
                                    JsonSerializer.Serialize(writer, value, (JsonSerializerOptions)null);
                                    return;
                                }
                                JsonSerializer.Serialize(writer, (ProductSuggestionElement)obj, options);
                            }
                            else
                            {
                                JsonSerializer.Serialize(writer, (HealthProgramSummaryElement)obj, options);
                            }
                        }
                        else
                        {
                            JsonSerializer.Serialize(writer, (AslSummaryElement)obj, options);
                        }
                    }
                    else
                    {
                        JsonSerializer.Serialize(writer, (OrderSummaryElement)obj, options);
                    }
                }
                else
                {
                    JsonSerializer.Serialize(writer, (MarketingContentImageOnlyElement)obj, options);
                }
            }
            else
            {
                JsonSerializer.Serialize(writer, (BookingSummaryElement)obj, options);
            }
        }
        else
        {
            JsonSerializer.Serialize(writer, (BlankSlateElement)obj, options);
        }
    }
}
