/*
 * Common shape of a prescription source as a name and value pair; JSON reading and writing for
 * this interface goes through PrescriptionSourceJsonConverter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using CustomerApi.Shared.DTO.Prescriptions.Converters;

namespace CustomerApi.Shared.DTO.Prescriptions;

[JsonConverter(typeof(PrescriptionSourceJsonConverter))]
public interface IPrescriptionSource
{
    public string Name { get; }
    public string Value { get; }
}
