/*
 * Models transactions from a loyalty API: each has totals, identifiers and line items carrying
 * points, price, quantity and categories.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Rewards
{
	public class LoyaltyOneApiTransactionDTO
	{
		/// <summary>
		/// Kept as a string, so deserialization does no date parsing or format check.
		/// </summary>
		[JsonPropertyName("date")]
		public string Date { get; set; }

		[JsonPropertyName("docket")]
		public string Docket { get; set; }

		[JsonPropertyName("store")]
		public string Store { get; set; }

		[JsonPropertyName("total_points")]
		public decimal TotalPoints { get; set; }

		[JsonPropertyName("total_price")]
		public decimal TotalPrice { get; set; }

		[JsonPropertyName("transaction_id")]
		public string TransactionId { get; set; }

		/// <summary>
		/// Starts empty, so a missing JSON array leaves an empty list rather than null.
		/// </summary>
		[JsonPropertyName("transaction_lines")]
		public List<LoyaltyOneApiTransactionLineDTO> TransactionLines { get; set; } = new List<LoyaltyOneApiTransactionLineDTO>();
	}

	public class LoyaltyOneApiTransactionLineDTO
	{
		[JsonPropertyName("description")]
		public string Description { get; set; }

		[JsonPropertyName("points")]
		public decimal Points { get; set; }

		[JsonPropertyName("price")]
		public decimal Price { get; set; }

		/// <summary>
		/// Unlike the decimal amounts, this is a string, so by default a numeric JSON value fails
		/// to deserialize here.
		/// </summary>
		[JsonPropertyName("quantity")]
		public string Quantity { get; set; }

		[JsonPropertyName("categories")]
		public List<string> Categories { get; set; } = new List<string>();
	}
}
