using System;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// An offer as assigned to one customer: the offer plus its state for that customer
    /// (KnownOfferState) and when it ended.
    /// </summary>
    public record CustomerOfferDTO : OfferDTO
    {
        [JsonPropertyName("offer_state")]
        public string State { get; set; }

        [JsonPropertyName("offer_expired_on")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTimeOffset? ExpiredOn { get; set; }
    }
}
