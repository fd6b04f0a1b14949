/*
 * Carries the identifier of the offer a request acts on, as JSON offer_identifier.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public record OfferOperationRequestDTO
{
    [JsonPropertyName("offer_identifier")]
    public string OfferIdentifier { get; set; }
}
