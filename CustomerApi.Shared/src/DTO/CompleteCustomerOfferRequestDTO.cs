/*
 * Request body naming a loyalty member and the offer to complete, both nullable snake_case JSON
 * fields.
 */
#nullable enable
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public class CompleteCustomerOfferRequestDTO
{
    [JsonPropertyName("loyalty_member_id")]
    public string? LoyaltyMemberId { get; set; }

    [JsonPropertyName("offer_identifier")]
    public string? OfferIdentifier { get; set; }
}
