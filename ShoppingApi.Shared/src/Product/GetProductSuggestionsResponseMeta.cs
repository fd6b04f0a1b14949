/*
 * Nests a request record under request_parameters in the response metadata.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Text.Json.Serialization;

public record GetProductSuggestionsResponseMeta
{
    [JsonPropertyName("request_parameters")]
    public GetProductSuggestionsRequest Parameters { get; set; }
}
