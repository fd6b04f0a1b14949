/*
 * Names, as JSON dependant_id, the dependant a request removes.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public class RemoveDependantRequestDTO
{
    [JsonPropertyName("dependant_id")]
    public string DependantId { get; set; }
}
