/*
 * Holds a patient's first and last name, serialized as firstname and lastname.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Dashboard;
public record BookingStubPatient
{
    [JsonPropertyName("firstname")]
    public string FirstName { get; set; }
    [JsonPropertyName("lastname")]
    public string LastName { get; set; }
}
