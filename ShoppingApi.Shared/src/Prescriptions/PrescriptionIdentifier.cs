/*
 * An immutable kind/value pair serialized as a JSON object; equality compares both strings.
 */
using System.Text.Json.Serialization;

#pragma warning disable 1591

namespace ShoppingApi.Shared.DTO.Prescriptions
{
    public readonly record struct PrescriptionIdentifier(
        [property: JsonPropertyName("kind")] string Kind,
        [property: JsonPropertyName("value")] string Value);
}
