/*
 * Request and response records for listing a store's products, mapped to snake_case JSON names;
 * the response pairs optional paging metadata with the product summaries.
 */
using ShoppingApi.Shared.DTO.Product;
using System.Collections.Generic;
using System.Text.Json.Serialization;

#nullable enable

namespace BraraRen.DTO.Product
{
	public record GetProductListRequestDTO()
	{
		[JsonPropertyName("store_id")]
		public string? StoreId { get; set; }

		/// <summary>
		/// Starts as an empty object, so callers can set filters without creating it first.
		/// </summary>
		[JsonPropertyName("parameters")]
		public GetProductListRequestParameters Parameters { get; set; } = new GetProductListRequestParameters();
	}

	public record GetProductListResponseDTO()
	{
		[JsonPropertyName("meta")]
		public GetProductListResponseMeta? Meta { get; set; }

		[JsonPropertyName("results")]
		public List<StoreProductSummaryDTO> Results { get; set; } = new List<StoreProductSummaryDTO>();
	}
}
