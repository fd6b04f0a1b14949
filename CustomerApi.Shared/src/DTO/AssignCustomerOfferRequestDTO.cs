/*
 * Request body for assigning an offer to a loyalty member; ActivationDuration is a nullable int,
 * so a missing key stays null rather than zero.
 */
#nullable enable

using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;

public class AssignCustomerOfferRequestDTO
{
    [JsonPropertyName("loyalty_member_id")]
    public string? LoyaltyMemberId { get; set; }

    [JsonPropertyName("offer_identifier")]
    public string? OfferIdentifier { get; set; }

    [JsonPropertyName("activation_duration")]
    public int? ActivationDuration { get; set; }
}
