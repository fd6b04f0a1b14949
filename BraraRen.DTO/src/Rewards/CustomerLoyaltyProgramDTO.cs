/*
 * Holds a customer's loyalty membership for JSON exchange and derives a display state and message
 * from Verified and SourceIdentifier, which are recomputed on every read.
 */
using System;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Rewards
{
	public class CustomerLoyaltyProgramDTO
	{
		/// <summary>
		/// Nullable members marked WhenWritingNull are left out of the serialized JSON while unset.
		/// </summary>
		[JsonPropertyName("dollar_amount")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public decimal? DollarAmount { get; set; }

		[JsonPropertyName("membership_number")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string? MembershipNumber { get; set; }

		[JsonPropertyName("membership_name")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string? MembershipName { get; set; }

		[JsonPropertyName("points_amount")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public decimal? PointsAmount { get; set; }

		[JsonPropertyName("source")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string? Source { get; set; }

		[JsonPropertyName("source_identifier")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string? SourceIdentifier { get; set; }

		/// <summary>
		/// Always written, false by default.
		/// </summary>
		[JsonPropertyName("verified")]
		public bool Verified { get; set; }

		[JsonPropertyName("verified_at")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public DateTimeOffset? VerifiedAt { get; set; }

		/// <summary>
		/// Getter-only, so it is serialized but ignored when reading JSON. Verified true gives
		/// "verified"; otherwise a non-empty SourceIdentifier gives "pending", e.g. false with
		/// "abc" gives "pending"; null or empty gives "unmatched".
		/// </summary>
		[JsonPropertyName("verified_state")]
		public string VerifiedState =>
			this?.Verified == true ? "verified" : !string.IsNullOrEmpty(this?.SourceIdentifier) ? "pending" : "unmatched";

		/// <summary>
		/// Null once verified, so it is dropped from the output. A non-null SourceIdentifier gives
		/// text that includes MembershipNumber; otherwise the text asks for the card number.
		/// </summary>
		[JsonPropertyName("verified_state_message")]
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string? VerifiedStateMessage =>
			this?.Verified == true ? null : this?.SourceIdentifier != null ? $"To protect your privacy, we've sent a verification code to the email address or mobile number associated with your REWARDS card ({MembershipNumber})" : "Please enter your REWARDS card number so we can better match you to your account.";

		[JsonPropertyName("add_to_stocard_url")]
		public string? AddToStocardUrl { get; set; }
	}
}
