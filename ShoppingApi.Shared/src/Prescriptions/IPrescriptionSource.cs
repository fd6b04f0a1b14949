/*
 * System.Text.Json cannot create an interface, so reading and writing this type goes through
 * PrescriptionSourceJsonConverter.
 */
using System.Text.Json.Serialization;
using ShoppingApi.Shared.DTO.Prescriptions.Converters;

namespace ShoppingApi.Shared.DTO.Prescriptions;

[JsonConverterAttribute(typeof(PrescriptionSourceJsonConverter))]
public interface IPrescriptionSource
{
    public string Name { get; }

    public string Value { get; }
}
