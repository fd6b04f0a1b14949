/*
 * Pairs a label with a text body, forming one labelled section of product details.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Text.Json.Serialization;

public record ProductDetailsContentDTO
{
    [JsonPropertyName("content_label")] public string ContentLabel { get; set; }

    [JsonPropertyName("content")] public string Content { get; set; }
}
